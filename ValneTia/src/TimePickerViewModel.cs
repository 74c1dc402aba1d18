using System.Collections.Generic;
using System.Linq;

namespace ValneTia.GUI
{
    /// <summary>
    /// An optional time of day for a start or due date: whether one is set, and its hour and
    /// minute among those the view offers.
    /// </summary>
    public class TimePickerViewModel : ViewModel
    {
        private bool _isTimeSet;
        private int? _selectedHour;
        private int? _selectedMinute;

        public List<int> Hours { get; } = Enumerable.Range(0, 24).ToList();

        public List<int> Minutes { get; } = Enumerable.Range(0, 12).Select(m => m * 5).ToList();

        public bool IsTimeSet
        {
            get { return _isTimeSet; }
            set { _isTimeSet = value; OnPropertyChanged(nameof(IsTimeSet)); }
        }

        public int? SelectedHour
        {
            get { return _selectedHour; }
            set { _selectedHour = value; OnPropertyChanged(nameof(SelectedHour)); }
        }

        public int? SelectedMinute
        {
            get { return _selectedMinute; }
            set { _selectedMinute = value; OnPropertyChanged(nameof(SelectedMinute)); }
        }
    }
}
