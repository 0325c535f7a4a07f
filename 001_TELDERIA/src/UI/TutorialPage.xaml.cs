/*
 * Fills a three-item panorama tutorial with localized texts and button captions and starts an
 * endlessly repeating eight-picture animation on its third item. The tutorial is marked complete
 * as soon as the page is shown. The first two buttons move the panorama to the next item, and the
 * third goes to the main page.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using TELDERIA.Localization;
using TELDERIA.Data;

namespace TELDERIA.UI
{
    public partial class TutorialPage : PhoneApplicationPage
    {
        public TutorialPage()
        {
            InitializeComponent();

            this.Page1Text.Text = Localization.UI.AgentTutorialPage1Text;
            this.Page2Text.Text = Localization.UI.AgentTutorialPage2Text;
            this.Page3Text.Text = Localization.UI.AgentTutorialPage3Text;
            this.button1.Content = this.button2.Content = this.button3.Content = Localization.UI.ContinueButton;

            this.Page3Text.Visibility = Visibility.Visible;
            this.Page3AgentSmiles.Visibility = Visibility.Visible;

            InitSciFiAgentSmilesAnimation();
        }


        private void InitSciFiAgentSmilesAnimation()
        {
            // Key times are multiples of this 100 ms step, weighted by framesTable.
            const int frameSwitchTime = 100;

            int[] framesTable = new int[] { 
                2, 1, 1, 1, 1, 1, 1, 1 
            }; //c kakim vremenem budet zakreplyattsya dannij kadr, vremya ukazano v multiplikatorah frameSwitchTime

            var animation = new Storyboard();

            var ao = new ObjectAnimationUsingKeyFrames();
            int acctTime = 0;
            // Picture i+1 is keyed at the sum of the earlier weights times 100 ms, giving 0, 200,
            // 300, 400, 500, 600, 700 and 800 ms; the loop count must match framesTable's length.
            for (int i = 0; i < 8; i++)
            {
                KeyTime kt = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(acctTime));
                // Each key frame gets its own BitmapImage, taken from the numbered tutorial
                // pictures 10_1 to 10_8.
                BitmapImage bmp = new BitmapImage(new Uri(string.Format("/Images/Tutorial/10_{0}.png", i + 1), UriKind.Relative));
                DiscreteObjectKeyFrame kf = new DiscreteObjectKeyFrame() { KeyTime = kt, Value = bmp };
                ao.KeyFrames.Add(kf);
                acctTime += frameSwitchTime * framesTable[i];
            };
            // The storyboard drives the Source property of Page3AgentSmiles directly, so that
            // element must have a Source property that takes an image.
            Storyboard.SetTarget(ao, Page3AgentSmiles);
            Storyboard.SetTargetProperty(ao, new PropertyPath("Source"));
            animation.Children.Add(ao);
            animation.RepeatBehavior = RepeatBehavior.Forever;
            animation.Begin();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The flag is set on arrival, so leaving the tutorial early still counts as complete.
            AppData.Instance.Settings.TutorialComplete = true;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Making item 1 the default moves the panorama there; the panorama needs at least
            // three items, because the next handler uses index 2.
            this.PanoramaContainer.DefaultItem = this.PanoramaContainer.Items[1];
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.PanoramaContainer.DefaultItem = this.PanoramaContainer.Items[2];
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            Helper.Navigate.MainPage(this);
        }
    }
}
