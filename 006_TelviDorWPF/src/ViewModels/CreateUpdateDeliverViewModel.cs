/*
 * Dialog view model for creating or editing one Deliver record. OnDialogOpen sets the title and,
 * when given an existing record, replaces Deliver with model.Clone(). ExecuteConfirmCommand then
 * sends Deliver to the API, using Put or Post depending on its Id, and closes the dialog with it
 * only when the call returns true.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using TelviDor.API.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateDeliverViewModel : ItemDialogViewModelBase<Deliver>
    {

        private readonly IDeliverApiService _deliverApiService;

        private Deliver _deliver;
        public Deliver Deliver
        {
            get => _deliver;
            set => SetProperty(ref _deliver, value);
        }

        public CreateUpdateDeliverViewModel(
            ModalNavigationStore modalNavigationStore,
            IDeliverApiService deliverApiService) : base(modalNavigationStore)
        {
            Deliver = new Deliver();
            _deliverApiService = deliverApiService;
        }
        public override async Task ExecuteConfirmCommand()
        {
            try
            {
                bool result = false;
                // An Id above zero is treated as an existing record and updated with Put; zero or
                // a negative Id is created with Post.
                if (Deliver.Id > 0)
                {
                    result = (await _deliverApiService.Put(Deliver));
                }
                else
                {
                    result = (await _deliverApiService.Post(Deliver));
                }

                // A false result leaves the dialog open with no message; only exceptions are
                // reported, through the message box below.
                if (result)
                {
                    CloseDialogOnSuccess(Deliver);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public override void OnDialogOpen(Deliver model)
        {
            this.Title = "Добавление типа доставки";
            // With a null model the title stays the creation one and Deliver keeps its current
            // instance, which is the one made in the constructor unless it was set since.
            if (model != null)
            {
                this.Title = "Изменение типа доставки";
                Deliver = model.Clone();
            }
        }
    }
}
