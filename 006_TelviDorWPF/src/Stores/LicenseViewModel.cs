/*
 * Holds a license countdown time and a debt flag as properties, and each setter passes its backing
 * field by reference to SetProperty from ViewModelBase.
 */
using TelviDor.WPF.ViewModels;
using System;

namespace TelviDor.WPF.Stores
{
    public sealed class LicenseViewModel : ViewModelBase
    {
        private TimeSpan _countdown;
        private bool _hasDebt;
        public TimeSpan Countdown
        {
            get { return _countdown; }
            set { SetProperty(ref _countdown, value); }
        }
        public bool HasDebt
        {
            get
            {
                return _hasDebt;
            }
            set { SetProperty(ref _hasDebt, value); }
        }
    }
}
