using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace TELDERIA.UI.Controls
{
    /// <summary>
    /// Direction that a CalloutBox should point to.
    /// </summary>
    public enum CalloutDirection
    {
        /// <summary>
        /// Point the CalloutBox Top.
        /// </summary>
        Top,

        /// <summary>
        /// Point the CalloutBox Left.
        /// </summary>
        Left,

        /// <summary>
        /// Point the CalloutBox Right.
        /// </summary>
        Right,

        /// <summary>
        /// Point the CalloutBox Bottom.
        /// </summary>
        Bottom,
    }
}
