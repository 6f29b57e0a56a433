/*
 * Picks the WPF template for each drive-list item from its Heading. "Select Drive" and "External
 * Drives" get template1, "Recovery Session" gets template3, and any other heading gets template2.
 * Items that are not Drives get null, which leaves the default template.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalvoVel
{
    public class DriveListDataTemplateSelector : DataTemplateSelector
    { 
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            Drives drive = item as Drives;
            if (drive != null)
            {
                if ((drive.Heading == "Select Drive") || (drive.Heading == "External Drives"))
                {
                    return element.FindResource("template1") as DataTemplate;
                }
                if (drive.Heading == "Recovery Session")
                {
                    return element.FindResource("template3") as DataTemplate;
                }
                else
                    return element.FindResource("template2") as DataTemplate;
            }
            return null;
        }
    }
}
