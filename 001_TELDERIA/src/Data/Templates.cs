/*
 * Builds a Button control template at run time from XAML text, taking its colors from the text box
 * part of an app color scheme. CreateButtonTemplate formats those colors into placeholders of one
 * constant XAML string and parses the result with XamlReader, so each call yields a new template
 * object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;

namespace TELDERIA.Data
{
	public class Templates
	{
		/// <summary>
		/// Placeholders {0} to {4} are string.Format slots, and doubled braces escape to single
		/// ones so the StaticResource and TemplateBinding markup survives formatting. Pressed
		/// switches the foreground and border to {0} and the background color to {1}, while
		/// Disabled uses the platform disabled brush.
		/// </summary>
		private const string ButtonTemplateXaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
			xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='Button'>
			<Grid Background='Transparent'>
				<VisualStateManager.VisualStateGroups>
					<VisualStateGroup x:Name='CommonStates'>
						<VisualState x:Name='Normal'/>
						<VisualState x:Name='MouseOver'/>
						<VisualState x:Name='Pressed'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Foreground' Storyboard.TargetName='ContentContainer'>
									<DiscreteObjectKeyFrame KeyTime='0' Value='{0}'/>
								</ObjectAnimationUsingKeyFrames>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='BorderBrush' Storyboard.TargetName='ButtonBackground'>
									<DiscreteObjectKeyFrame KeyTime='0' Value='{0}'/>
								</ObjectAnimationUsingKeyFrames>
								<ColorAnimation Duration='0' To='{1}' Storyboard.TargetProperty='(Border.Background).(SolidColorBrush.Color)' Storyboard.TargetName='ButtonBackground' />
							</Storyboard>
						</VisualState>
						<VisualState x:Name='Disabled'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Foreground' Storyboard.TargetName='ContentContainer'>
									<DiscreteObjectKeyFrame KeyTime='0' Value='{{StaticResource PhoneDisabledBrush}}'/>
								</ObjectAnimationUsingKeyFrames>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='BorderBrush' Storyboard.TargetName='ButtonBackground'>
									<DiscreteObjectKeyFrame KeyTime='0' Value='{{StaticResource PhoneDisabledBrush}}'/>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
					</VisualStateGroup>
				</VisualStateManager.VisualStateGroups>
				<Border x:Name='ButtonBackground' BorderBrush='{2}' BorderThickness='{{TemplateBinding BorderThickness}}' CornerRadius='0' Margin='{{StaticResource PhoneTouchTargetOverhang}}' Background='{3}'>
					<ContentControl x:Name='ContentContainer' ContentTemplate='{{TemplateBinding ContentTemplate}}' Content='{{TemplateBinding Content}}' Foreground='{4}' HorizontalAlignment='{{TemplateBinding HorizontalContentAlignment}}' Padding='{{TemplateBinding Padding}}' VerticalAlignment='{{TemplateBinding VerticalContentAlignment}}'/>
				</Border>
			</Grid>
			</ControlTemplate>";

		public static ControlTemplate CreateButtonTemplate(AppScheme scheme)
		{
			// Each value is inserted through its string form, so it must print as a color or brush
			// that XAML can parse; the foreground is cast to SolidColorBrush, which throws
			// InvalidCastException for any other brush type.
			var theme = string.Format(ButtonTemplateXaml,
					scheme.TextBox.ForegroundActiveColor,
					scheme.TextBox.BorderActiveColor,
					scheme.TextBox.BorderColor,
					scheme.TextBox.BackgroundColor,
					((SolidColorBrush)scheme.TextBox.Foreground).Color);


			return (ControlTemplate)XamlReader.Load(theme);
		}
	}
}
