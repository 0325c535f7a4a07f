/*
 * Draws one animated smile by painting a sprite sheet as an ImageBrush background and sliding the
 * brush with a TranslateTransform to the current frame. Setting SmileData picks the sheet and the
 * element size by smile type, gives the brush the transform and places the current frame. The
 * static constructor starts a shared DispatcherTimer that ticks every 100 ms. Each tick calls
 * SmilesData.UpdateAll and then repositions every element in a shared list, which elements join on
 * Loaded and leave on Unloaded. FreezeForScroll holds these ticks back briefly, and message text
 * reuses one cached element per smile code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELDERIA.Data;

namespace TELDERIA.UI
{
    public class SmileElement : Panel
    {
        /// <summary>
        /// One frame's size for all smile types except ICQToolbar and AgentDemo; the element is
        /// sized to one frame, so its background shows a single cell of the sheet.
        /// </summary>
        public const double SMILE_WIDTH = 40;
        public const double SMILE_HEIGHT = 40;

        public static readonly DependencyProperty SmileDataProperty = DependencyProperty.Register(
            "SmileData", typeof(SmilesData), typeof(SmileElement), new PropertyMetadata(OnSmileDataChanged));

        public const double ICQ_TOOLBAR_SMILE_WIDTH = 64;
        public const double ICQ_TOOLBAR_SMILE_HEIGHT = 64;

        /// <summary>
        /// Sheets shared by every element of a type, each created once in the static constructor.
        /// </summary>
        private static readonly BitmapImage ICQSmilesImage, ICQExtSmilesImage, AgentSmilesImage, ICQToolbarSmilesImage;
        private static BitmapImage AgentDemoSmilesImage; //must be lazy

        /// <summary>
        /// Static field initializers run before this body, so timer and smileElements already exist
        /// when the tick handler is attached and the timer started.
        /// </summary>
        static SmileElement()
        {
            // CreateOptions None loads the sheet at once instead of using the default delayed
            // creation.
            ICQSmilesImage = new BitmapImage(new Uri("/Smiles/icqsmiles.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };
            ICQExtSmilesImage = new BitmapImage(new Uri("/Smiles/icqextsmiles.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };
            AgentSmilesImage = new BitmapImage(new Uri("/Smiles/agentsmiles.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };
            ICQToolbarSmilesImage = new BitmapImage(new Uri("/Smiles/icqtoolbarsmiles.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };

            timer.Tick += (object sender, EventArgs e) =>
            {
                // lastUpdateDate starts at load time, so the first tick finds it past and clears
                // it; after FreezeForScroll, ticks in the next 250 ms return early, and the first
                // later tick clears it and updates.
                if (lastUpdateDate.HasValue && DateTime.Now < lastUpdateDate.Value)//do not update when scrolling
                    return;
                lastUpdateDate = null;

                // UpdateAll runs once per tick, before any element reads its data's CurrentFrame
                // in UpdateAnimation.
                SmilesData.UpdateAll();

                foreach (SmileElement smile in smileElements)
                {
                    smile.UpdateAnimation();
                }
            };
            timer.Start();
        }


        private TranslateTransform transform;
        private BitmapImage image;
        private ImageBrush imageFill;

        /// <summary>
        /// Chains to the parameterless constructor so the brush and transform exist before the
        /// SmileData setter fires OnSmileDataChanged, which uses both.
        /// </summary>
        public SmileElement(SmilesData data) : this()
        {
            this.SmileData = data;
        }

        public SmileElement()
        {
            this.transform = new TranslateTransform();
            this.imageFill = new ImageBrush {Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top};
            // Only loaded elements are in smileElements, so the timer moves just those; the list
            // holds each element until it unloads.
            this.Loaded += (object sender, RoutedEventArgs e) => smileElements.Add(this);
            this.Unloaded += (object sender, RoutedEventArgs e) => smileElements.Remove(this);
            this.Background = this.imageFill;
            // Zero size until a SmileData value sets the real size in OnSmileDataChanged.
            this.Width = 0;
            this.Height = 0;
        }


        #region Agent Demo

        /// <summary>
        /// Created only when the first AgentDemo smile needs it, then kept in AgentDemoSmilesImage
        /// for later elements.
        /// </summary>
        private static BitmapImage LQAgentDemoSmilesImage
        {
            get
            {
                if (AgentDemoSmilesImage == null)
                {
                    AgentDemoSmilesImage = new BitmapImage(new Uri("/Images/Tutorial/Smiles.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };
                }
                return AgentDemoSmilesImage;
            }
        }
        #endregion

        #region Update cycle

        private static readonly TimeSpan timerInterval = TimeSpan.FromMilliseconds(100);
        private static readonly System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer() { Interval = timerInterval };
        private static readonly List<SmileElement> smileElements = new List<SmileElement>();
        private static DateTime? lastUpdateDate = DateTime.Now;


        /// <summary>
        /// Each call moves the pause end to 250 ms from now, so ticks stay paused while calls keep
        /// arriving less than 250 ms apart.
        /// </summary>
        public static void FreezeForScroll()
        {
            lastUpdateDate = DateTime.Now + TimeSpan.FromMilliseconds(250);
        }

        private void UpdateAnimation()
        {
            SmilesData data = SmileData;
            if (data == null)
                return;
            // Frames are numbered across the whole sheet from FirstFrameIndex, FramesPerSide cells
            // per line: row (index mod FramesPerSide) drives X and col (index div FramesPerSide)
            // drives Y.
            int currentFrameIndex = data.FirstFrameIndex + data.CurrentFrame;

            int row = currentFrameIndex % data.FramesPerSide;
            int col = currentFrameIndex / data.FramesPerSide;

            // Offsets are in units of the element's size because the transform is the brush's
            // RelativeTransform; with FramesPerSide 4 and frame index 6, row is 2 and col is 1, so
            // X = 2 - 2 - 0.5 = -0.5 and Y = 2 - 1 - 0.5 = 0.5.
            transform.X = data.FramesPerSide / 2.0 - row - 0.5;
            transform.Y = data.FramesPerSide / 2.0 - col - 0.5;
        }

        #endregion


        #region Message text

        public static double SmileWidth { get { return SMILE_WIDTH; } }
        public static double SmileHeight { get { return SMILE_HEIGHT; } }

        private static Dictionary<string, SmileElement> inlineSmiles;

        /// <summary>
        /// One element per smile code of the message text; where two sets share a code, the first
        /// of AllSmiles, as ChatItem picks it. Made on first use.
        /// </summary>
        public static Dictionary<string, SmileElement> InlineSmiles
        {
            get
            {
                if (inlineSmiles == null)
                {
                    inlineSmiles = new Dictionary<string, SmileElement>();
                    foreach (SmilesData data in SmilesData.AllSmiles)
                        if (!inlineSmiles.ContainsKey(data.Alt))
                            inlineSmiles.Add(data.Alt, new SmileElement(data));
                }
                return inlineSmiles;
            }
        }

        /// <summary>
        /// The smile's current frame as a picture (TextBlockEx).
        /// </summary>
        public ImageSource ToolbarImage
        {
            // Renders the element as it looks at this moment into a new bitmap on every read, so
            // the returned picture does not animate.
            get { return new WriteableBitmap(this, null); }
        }

        /// <summary>
        /// In a rich text box (SmiledTextBlock) the smile shows in an element of its own.
        /// </summary>
        public static implicit operator RichTextBoxInlineBuilder(SmileElement smile)
        {
            return new InlineSmileElement(smile.SmileData);
        }

        #endregion


        public SmilesData SmileData
        {
            get { return (SmilesData)GetValue(SmileDataProperty); }
            set { this.SetValue(SmileDataProperty, value); }
        }

        /// <summary>
        /// Also runs when a constructor sets SmileData; the default case only sets the size, so the
        /// element keeps whatever sheet it had before, or none.
        /// </summary>
        private static void OnSmileDataChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventData)
        {
            SmileElement me = source as SmileElement;
            if (me != null)
            {
                switch (me.SmileData.Type)
                {
                    case SmilesData.SmileType.Agent:
                        me.image = AgentSmilesImage;
                        me.Width = SMILE_WIDTH;
                        me.Height = SMILE_HEIGHT;
                        break;

                    case SmilesData.SmileType.ICQ:
                        me.image = ICQSmilesImage;
                        me.Width = SMILE_WIDTH;
                        me.Height = SMILE_HEIGHT;
                        break;

                    case SmilesData.SmileType.ICQExt:
                        me.image = ICQExtSmilesImage;
                        me.Width = SMILE_WIDTH;
                        me.Height = SMILE_HEIGHT;
                        break;

                    case SmilesData.SmileType.ICQToolbar:
                        me.image = ICQToolbarSmilesImage;
                        me.Width = SmileElement.ICQ_TOOLBAR_SMILE_WIDTH;
                        me.Height = SmileElement.ICQ_TOOLBAR_SMILE_HEIGHT;
                        break;
                    
                    case SmilesData.SmileType.AgentDemo:
                        me.image = LQAgentDemoSmilesImage;
                        // AgentDemo is a square six frames wide, 6 × 40 = 240 on each side.
                        me.Width = me.Height = SMILE_WIDTH*6;
                        break;

                    default:
                        me.Width = SMILE_WIDTH;
                        me.Height = SMILE_HEIGHT;
                        break;
                }
                // Attaching the transform here lets UpdateAnimation's offsets move the brush; the
                // call below shows the right frame without waiting for the next tick.
                me.imageFill.ImageSource = me.image;
                me.imageFill.RelativeTransform = me.transform;
                me.UpdateAnimation();
            }
        }


        /// <summary>
        /// The panel takes its own Width and Height whatever space is offered, and neither measures
        /// nor arranges children.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(this.Width, this.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return new Size(this.Width, this.Height);
        }
    }
}
