using System.Windows.Controls;

namespace TELDERIA.UI
{
    /// <summary>
    /// Список элементов, уложенных по строкам с переносом (список файлов для передачи).
    /// </summary>
    public class WrapPanelEx : ItemsControl
    {
    }
}
