/*
 * Lists the Asterisk store's phone numbers as a dialog, newest first, and passes the chosen number
 * to a callback supplied when the dialog opens. The callback is stored by OnDialogOpen and invoked
 * through SetProperty's action whenever PhoneNumberSelected is set.
 */
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class PhoneNumbersListViewModel : ItemDialogViewModelBase<Action<string>>, ICalcViewModel
    {
        private Action<string> _selected;

        public List<string> PhoneNumbers { get; set; }

        private string _phoneNumberSelected;

        public string PhoneNumberSelected
        {
            get { return _phoneNumberSelected; }
            set
            {
                SetProperty(ref _phoneNumberSelected, value, () =>
                {
                    // Does nothing if OnDialogOpen has not supplied a callback yet.
                    _selected?.Invoke(value);
                });
            }
        }

        public PhoneNumbersListViewModel(CalcNavigationStore storeBase, AsteriskStore asteriskStore) : base(storeBase)
        {
            // ToList copies the numbers once here, so later changes to the store do not appear in
            // this list.
            PhoneNumbers = asteriskStore.PhoneNumbers.OrderByDescending(t => t.AddedAt).Select(t=>t.PhoneNumber).ToList();
        }

        public override void OnDialogOpen(Action<string> model)
        {
            _selected = model;
        }
    }
}
