using System.Windows;
using System.Windows.Controls;

namespace DalvoVel
{
    public class DriveListDataTemplateSelector : DataTemplateSelector
    { 
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement elemnt = container as FrameworkElement;
            Drives lstdrives = item as Drives;
            if (lstdrives != null)
            {
                // Heading must match these literals exactly, including case. Any other or null
                // Heading gets template2.
                if ((lstdrives.Heading == "Select Drive") || (lstdrives.Heading == "External Drives"))
                {
                    return elemnt.FindResource("template1") as DataTemplate;
                }
                if (lstdrives.Heading == "Recovery Session")
                {
                    return elemnt.FindResource("template3") as DataTemplate;
                }
                else
                    return elemnt.FindResource("template2") as DataTemplate;
            }
            // Items that are not Drives, and null, get no template from this selector.
            return null;
        }
    }
}
