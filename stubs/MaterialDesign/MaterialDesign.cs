// Stand-in for the MaterialDesignThemes and MaterialDesignColors packages, which no registry here
// serves. It holds only the types and members that YARFU calls.
namespace MaterialDesignThemes.Wpf
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>The icons that the family list shows in its status column.</summary>
    public enum PackIconKind
    {
        DisabledByDefault,
        CheckBold,
        HelpCircle
    }

    public enum ColorZoneMode
    {
        Standard
    }

    /// <summary>A content control drawn as a card.</summary>
    public class Card : ContentControl
    {
    }

    public static class ColorZoneAssist
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.RegisterAttached(
            "Mode", typeof(ColorZoneMode), typeof(ColorZoneAssist), new PropertyMetadata(ColorZoneMode.Standard));

        public static void SetMode(DependencyObject element, ColorZoneMode value)
        {
            element.SetValue(ModeProperty, value);
        }
    }
}

namespace MaterialDesignColors
{
    using System.Windows.Media;

    /// <summary>A named colour with the colour of text drawn on it.</summary>
    public class Hue
    {
        public Hue(string name, Color color, Color foreground)
        {
            Name = name;
            Color = color;
            Foreground = foreground;
        }

        public string Name { get; }
        public Color Color { get; }
        public Color Foreground { get; }
    }
}
