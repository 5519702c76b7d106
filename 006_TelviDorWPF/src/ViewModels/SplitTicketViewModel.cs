/*
 * A dialog that splits one cart order into several tickets. Each ticket can be printed on its own
 * or together with the others. OnDialogOpen receives the original CartOrderStore and seeds the
 * SplitTicketStore with the initial ticket. That store holds the ticket list and handles add,
 * remove and move. For printing, each non-empty ticket is turned into its own CartOrderStore
 * through ToOrderStore and passed to IPrintService. The server is told once that the order was
 * printed. Once any print has run, cancelling closes the dialog as a success and returns the
 * original cart.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class SplitTicketViewModel : ItemDialogViewModelBase<CartOrderStore>
    {
        /// <summary>
        /// Set by both print commands. ExecuteCancelCommand reads it to pick how the dialog closes.
        /// </summary>
        private bool _printed = false;
        /// <summary>
        /// Assigned only in OnDialogOpen, so both print commands and cancel require the dialog to
        /// have been opened with a model first.
        /// </summary>
        private CartOrderStore _cartStore;
        private readonly IOrderApiService _orderApiService;
        private readonly IPrintService _printService;
        private readonly HeigthWidthStore _heigthWidthStore;
        private readonly SplitTicketStore _splitTicketStore;
        public System.Collections.Generic.IEnumerable<SplittingTicketViewModel> TicketViewModels => _splitTicketStore.SplittingTickets;
        public SplittingTicketViewModel InitialTicket => _splitTicketStore.InitialTicket;

        #region Commands
        public DelegateCommand AddNewTicketCommand { get; set; }
        public DelegateCommand PrintAllTicketsCommand { get; set; }
        public DelegateCommand<SplittingTicketViewModel> PrintTicketCommand { get; set; }
        public DelegateCommand<SplittingTicketViewModel> RemoveTicketCommand { get; set; }
        public DelegateCommand<SplittingTicketViewModel> MoveCommand { get; set; }
        public DelegateCommand<TicketProductViewModel> AddCountCommand { get; set; }
        public DelegateCommand<TicketProductViewModel> RemoveCountCommand { get; set; }
        #endregion

        public double Heigth => _heigthWidthStore.LayoutContentHeigth;
        public double Width => _heigthWidthStore.ActualWidth - 100;

        public SplitTicketViewModel(
            IOrderApiService orderApiService,
            IPrintService printService,
            HeigthWidthStore heigthWidthStore,
            ModalNavigationStore storeBase,
            SplitTicketStore splitTicketStore) : base(storeBase)
        {
            _orderApiService = orderApiService;
            _printService = printService;
            _heigthWidthStore = heigthWidthStore;
            _splitTicketStore = splitTicketStore;

            AddNewTicketCommand = new DelegateCommand(ExecuteAddNewTicketCommand);
            PrintTicketCommand = new DelegateCommand<SplittingTicketViewModel>(ExecutePrintTicketCommand);
            RemoveTicketCommand = new DelegateCommand<SplittingTicketViewModel>(ExecuteRemoveTicketCommand);
            AddCountCommand = new DelegateCommand<TicketProductViewModel>(ExecuteAddCountCommand);
            RemoveCountCommand = new DelegateCommand<TicketProductViewModel>(ExecuteRemoveCountCommand);
            MoveCommand = new DelegateCommand<SplittingTicketViewModel>(ExecuteMoveCommand);
            PrintAllTicketsCommand = new DelegateCommand(ExecutePrintAllTicketsCommand);
        }

        /// <summary>
        /// Tickets without products are skipped. Prints run one after another, and OrderPrinted is
        /// called once after all of them. If a print throws, the remaining tickets, OrderPrinted
        /// and the _printed flag are all skipped.
        /// </summary>
        private async void ExecutePrintAllTicketsCommand()
        {
            foreach (var ticketViewModel in TicketViewModels.Where(x => x.TicketProducts.Any()))
            {
                var orderStore = ToOrderStore(ticketViewModel);
                await _printService.PrintOrder(orderStore);
            }
            await _orderApiService.OrderPrinted(_cartStore.OrderId);
            _printed = true;
        }

        private void ExecuteMoveCommand(SplittingTicketViewModel splittingTicketViewModel)
        {
            _splitTicketStore.ItemMoving(splittingTicketViewModel);
        }

        private void ExecuteRemoveCountCommand(TicketProductViewModel ticketProductViewModel)
        {
            ticketProductViewModel.RemoveCountCommand();
        }

        private void ExecuteAddCountCommand(TicketProductViewModel ticketProductViewModel)
        {
            ticketProductViewModel.AddCountCommand();
        }

        private void ExecuteRemoveTicketCommand(SplittingTicketViewModel splittingTicketViewModel)
        {
            _splitTicketStore.RemoveTicket(splittingTicketViewModel);
        }

        private void ExecutePrintTicketCommand(SplittingTicketViewModel splittingTicketViewModel)
        {
            // An empty ticket is ignored and does not set _printed.
            if (!splittingTicketViewModel.TicketProducts.Any())
            {
                return;
            }
            var orderStore = ToOrderStore(splittingTicketViewModel);
            // The work runs on a background task that is not awaited. Here OrderPrinted is sent
            // before printing, the reverse of the print-all order.
            Task.Run(async () =>
            {
                await _orderApiService.OrderPrinted(_cartStore.OrderId);
                await _printService.PrintOrder(orderStore);
            });
            // Set at once, without waiting for the background task to finish.
            _printed = true;
        }

        private void ExecuteAddNewTicketCommand()
        {
            _splitTicketStore.AddNewEmptyTicket();
        }

        public override void OnDialogOpen(CartOrderStore model)
        {
            _cartStore = model;
            // The store builds the initial ticket from the model. InitialTicket is then raised
            // because its value now comes from the store.
            _splitTicketStore.AddInitialTicket(model);
            OnPropertyChanged(nameof(InitialTicket));
        }
        public override void ExecuteCancelCommand()
        {
            // After a print, the dialog closes with success and hands the original cart back to
            // the caller. Without a print, the base cancel behaviour runs.
            if (_printed)
            {
                CloseDialogOnSuccess(_cartStore);
            }
            else
            {
                base.ExecuteCancelCommand();
            }
        }

        /// <summary>
        /// Identity and metadata fields are copied from the original cart, and the amounts come
        /// from the ticket. Each ticket therefore prints under the same OrderId and OrderNumber
        /// with its own totals.
        /// </summary>
        private CartOrderStore ToOrderStore(SplittingTicketViewModel splittingTicketViewModel)
        {
            // Only the id, title and price are carried from each ticket product into the
            // ProductViewModel.
            var orderItems = splittingTicketViewModel.TicketProducts.Select(x => new OrderItemViewModel
            {
                Count = x.Count,
                Price = x.Price,
                Product = new ProductViewModel(x.ProductId, x.ProductTitle, x.Price, 0, "", "", "", false),
                UseInServicePercentage = x.UseInServicePercentage
            }).ToList();

            var result = new CartOrderStore
            {
                ArticulId = _cartStore.ArticulId,
                Cashback = _cartStore.Cashback,
                Change = _cartStore.Change,
                ChequeComment = _cartStore.ChequeComment,
                DiscountAmount = splittingTicketViewModel.DiscountAmount,
                DiscountPercent = splittingTicketViewModel.DiscountPercent,
                OrderCreated = _cartStore.OrderCreated,
                OrderId = _cartStore.OrderId,
                OrderType = _cartStore.OrderType,
                OrderNumber = _cartStore.OrderNumber,
                PayedTotal = splittingTicketViewModel.PayedTotal,
                ServicePercentage = splittingTicketViewModel.ServicePercentage,
                ServiceTotal = splittingTicketViewModel.ServiceTotal,
                TableTitle = splittingTicketViewModel.TableTitle,
                Total = splittingTicketViewModel.Total,
                TotalDiscount = splittingTicketViewModel.TotalDiscount,
                WorkerNameCreatedOrder = _cartStore.WorkerNameCreatedOrder
            };

            // Each ticket gets a single cash payment for its whole PayedTotal, regardless of how
            // the original order was paid.
            result.PaymentOrderDtos = new System.Collections.Generic.List<TelviDor.Shared.DTO.PaymentOrderDto>(){
                                new TelviDor.Shared.DTO.PaymentOrderDto()
                                {
                                    PaymentMethod = PaymentMethod.Cash,
                                    PaymentAmount = splittingTicketViewModel.PayedTotal
                                }
                            };
            result.SetOrderItems(orderItems);
            // Marks the store as a split ticket.
            result.SplittedOrder = true;
            return result;
        }
    }
}
