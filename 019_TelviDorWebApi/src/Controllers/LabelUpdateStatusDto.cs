/*
 * Holds the state of a label update run as settable properties: whether one ran, when, who asked,
 * products checked and changed, completion, error text, and whether another may be requested.
 */
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using System;

namespace TelviDor.WebApi.Controllers
{
    public class LabelUpdateStatusDto
    {
        public bool HasPreviousUpdate { get; set; }
        public DateTime? LastUpdateAt { get; set; }
        public string RequestedByWorkerName { get; set; }
        public int TotalProductsChecked { get; set; }
        public int TotalProductsChanged { get; set; }
        public bool IsCompleted { get; set; }
        public string ErrorMessage { get; set; }
        public bool CanRequestUpdate { get; set; }
    }
}
