/*
 * Holds one combo box choice, pairing a TaskSize value with the image and text label that display
 * it; the constructor stores all three as given.
 */
using Models.Enums;
using System.Windows.Media.Imaging;

namespace ValneTia.GUI
{
    public class ImageComboBoxItem
    {
        public BitmapImage Image { get; set; }
        public string Label { get; set; }
        public TaskSize Value { get; set; }

        public ImageComboBoxItem(TaskSize value, BitmapImage image, string label)
        {
            this.Image = image;
            this.Label = label;
            this.Value = value;
        }
    }
}
