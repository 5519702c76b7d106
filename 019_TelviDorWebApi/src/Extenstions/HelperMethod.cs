/*
 * Extension helpers that download images, log objects as JSON and convert order, fiscal and table
 * results into the API's DTO shapes. The Map overloads turn three different order results into one
 * OrderDtoResponse. SaveImageFromUrl builds on DownloadImageAsync and turns every failure into a
 * pair of nulls.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Common.Services;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Services.VCR;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Shared.Responses;

namespace TelviDor.WebApi.Extenstions
{
    public static class HelperMethod
    {
        public static async Task<(byte[] content, string fileExtension)> DownloadImageAsync(this Uri uri)
        {
            using var httpClient = new HttpClient();
            // GetLeftPart drops the query and fragment, so a path ending in b.png with query ?v=2
            // gives ".png"; a path without a dot gives an empty extension.
            var path = uri.GetLeftPart(UriPartial.Path);
            var fileExtension = System.IO.Path.GetExtension(path);
            var httpResponseMessage = await httpClient.GetAsync(uri);
            // Throws on a non-2xx status, so no body is read from a failed response.
            httpResponseMessage.EnsureSuccessStatusCode();
            var content = await httpResponseMessage.Content.ReadAsByteArrayAsync();
            return (content, fileExtension);
        }

        public static void LogJsonError<T>(this ILogger logger, string title, T obj, string exMessage)
        {
            // Newtonsoft serializes the whole object graph, so the log entry shows the data that
            // failed alongside the message.
            var json = JsonConvert.SerializeObject(obj);
            // The numbered holes are filled in order: title, then exception message, then JSON.
            logger.LogError("{0} {1}, \njson: {2}", title, exMessage, json);
        }

        /// <summary>
        /// PayedTotal takes Total while Total takes ItemTotal, so the DTO's Total is the item sum
        /// and PayedTotal the final amount.
        /// </summary>
        public static OrderDtoResponse Map(this IOrderResponse orderResponse)
        {
            return new OrderDtoResponse
            {
                Created = orderResponse.CreatedAt,
                DiscountTotal = orderResponse.TotalDiscount,
                OrderNumber = orderResponse.OrderNumber,
                PayedTotal = orderResponse.Total,
                ServicePercentage = orderResponse.ServicePercentage,
                Total = orderResponse.ItemTotal,
                OrderId = orderResponse.OrderId,
                ToTheDoor = orderResponse.ToTheDoor,
                DeliverPrice = orderResponse.DeliverPrice,
                PrePayments = orderResponse.PrePaymentGetDto,
                PaymentOrders = orderResponse.OrderPayments.Select(x => new PaymentOrderDto(x.Id, x.OrderId, x.IsPrePay, x.PaymentType, x.PaymentAmount, x.PaymentMethodId, x.Title, x.GuidId)),
            };
        }

        /// <summary>
        /// Unlike the IOrderResponse overload, ToTheDoor and PrePayments are not set and keep their
        /// defaults.
        /// </summary>
        public static OrderDtoResponse Map(this CompleteOrderResponse order)
        {
            return new OrderDtoResponse
            {
                Created = order.Created,
                DiscountTotal = order.DiscountTotal,
                OrderNumber = order.OrderNumber,
                PayedTotal = order.Total,
                ServicePercentage = order.ServicePercentage,
                Total = order.ItemTotal,
                OrderId = order.OrderId,
                DeliverPrice = order.DeliverPrice,
                PaymentOrders = order.PaymentOrders.Select(x => new PaymentOrderDto(x.Id, x.OrderId, x.Prepay, x.PaymentType, x.PaymentAmount, x.PaymentMethodId, x.Title, x.Guid)),
            };
        }

        /// <summary>
        /// Same mapping as for CompleteOrderResponse, applied to a cancel result.
        /// </summary>
        public static OrderDtoResponse Map(this OrderCancelResponse order)
        {
            return new OrderDtoResponse
            {
                Created = order.Created,
                DiscountTotal = order.DiscountTotal,
                OrderNumber = order.OrderNumber,
                PayedTotal = order.Total,
                ServicePercentage = order.ServicePercentage,
                Total = order.ItemTotal,
                OrderId = order.OrderId,
                DeliverPrice = order.DeliverPrice,
                PaymentOrders = order.PaymentOrders.Select(x => new PaymentOrderDto(x.Id, x.OrderId, x.Prepay, x.PaymentType, x.PaymentAmount, x.PaymentMethodId, x.Title, x.Guid)),
            };
        }

        /// <summary>
        /// The null-conditional reads make every field null when there is no success response,
        /// rather than throwing.
        /// </summary>
        public static FiskalDto ToFiskaDto(this VCRResponse vCRResponse)
        {
            return new FiskalDto
            {
                FiscalSign = vCRResponse.SuccessResponse?.FiscalSign,
                QrCodeURL = vCRResponse.SuccessResponse?.QrCodeURL,
                RecipeNumber = vCRResponse.SuccessResponse?.RecipeNumber,
                TerminalId = vCRResponse.SuccessResponse?.TerminalId,
            };
        }

        /// <summary>
        /// WaiterId fills three DTO fields: CreatedByWorkerId, WaiterId and WorkerCreatedId.
        /// </summary>
        public static TableModelDTO ToTableModelDto(this TableOrderData table)
        {
            return new TableModelDTO
            {
                Comment = table.Comment,
                Created = table.CreatedAt,
                CreatedByWorkerId = table.WaiterId,
                WaiterId = table.WaiterId,
                DafaultServiceId = table.DafaultServiceId,
                GuestCount = table.GuestCount,
                GuestIdentity = table.GuestIdentity,
                HallId = table.HallId,
                HasOrder = table.HasOrder,
                HaveOtherOrders = table.HaveOtherOrders,
                IsChildOrder = table.IsChildOrder,
                IsUnioned = table.IsUnioned,
                OrderId = table.OrderId,
                OrderNumber = table.OrderNumber,
                Printed = table.Printed,
                Priority = table.Priority,
                Service = table.Service,
                ServiceCost = table.ServiceCost,
                TableModelId = table.TableModelId,
                TableTitle = table.TableTitle,
                Total = table.Total,
                UnionedTablesIdList = table.UnionedTablesIdList,
                WorkerCreatedId = table.WaiterId,
                WorkerFIO = table.WaiterName,
                ExternalOrderType = table.ExternalOrderType,
                ExternalName = table.ExternalName,
                ExternalPaymentStatus = table.ExternalPaymentStatus,
                LayoutPosition = table.LayoutPosition != null ? ToLayoutPosition(table.LayoutPosition) : null
            };
        }

        /// <summary>
        /// The positional constructor depends on argument order, so a reordered parameter list
        /// would silently swap values of the same type.
        /// </summary>
        public static ElementPositionDto ToLayoutPosition(this ElementPosition ep) 
        {
            return new ElementPositionDto(
                ep.Content, ep.X, ep.Y, ep.Width, ep.Height, ep.Rotation,
                ep.ZIndex, ep.ElementType, ep.BackgroundColor, ep.ForegroundColor,
                ep.BorderColor, ep.CornerRadius, ep.CornerThickness, ep.FontSize
                );
        }
    }

    public static class ImageServiceExtensions
    {
        /// <summary>
        /// Returns the names produced by SaveImage, or (null, null) when there is nothing to save
        /// or anything fails.
        /// </summary>
        public static async Task<(string? photoName, string? thumbnailName)> SaveImageFromUrl(this IImageService imageService, string url)
        {
            // A blank or whitespace URL is rejected here, before any request is made.
            if (string.IsNullOrWhiteSpace(url))
            {
                return (null, null);
            }
            try
            {
                // new Uri throws for relative or malformed strings; that throw lands in the catch
                // below like a network or status error.
                var (item1, item2) = await new Uri(url).DownloadImageAsync();
                return imageService.SaveImage(item1, item2);
            }
            catch (Exception)
            {
                return (null, null);
            }
        }
    }

    /// <summary>
    /// Mutable holder for one combo item's print data; the constructor sets every property.
    /// </summary>
    internal class PreparingComboItem
    {
        public PreparingComboItem(string parentTitle, string comboItemTitle, decimal countOrTotal, decimal parentComboItemCount, string printerName, bool isTakeAway, int guestIdentity)
        {
            ParentTitle = parentTitle;
            ComboItemTitle = comboItemTitle;
            CountOrTotal = countOrTotal;
            PrinterName = printerName;
            IsTakeAway = isTakeAway;
            GuestIdentity = guestIdentity;
            ParentComboItemCount = parentComboItemCount;
        }

        public string ParentTitle { get; set; }
        public string ComboItemTitle { get; set; }
        public decimal CountOrTotal { get; set; }
        public decimal ParentComboItemCount { get; set; }
        public string PrinterName { get; set; }
        public bool IsTakeAway { get; set; }
        public int GuestIdentity { get; set; }
    }
}
