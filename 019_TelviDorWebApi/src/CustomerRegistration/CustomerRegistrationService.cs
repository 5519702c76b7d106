/*
 * Declares a class whose only member is a private constant holding the relative path of a JSON
 * registration REST endpoint.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using TelviDor.Shared;
using TelviDor.Synchronization;
using Microsoft.Extensions.Logging;
using TelviDor.Synchronization.Api;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.CustomerRegistration
{
    public class CustomerRegistrationService
    {
        private const string RegData = "/rest/register.json";
    }
}
