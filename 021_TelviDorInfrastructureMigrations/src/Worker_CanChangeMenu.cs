/*
 * Declares an Entity Framework Core migration class whose shown body holds only an empty public
 * constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System.Text.Json;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class Worker_CanChangeMenu : Migration
    {
        /// <summary>
        /// Takes no arguments and adds no setup beyond the base Migration constructor.
        /// </summary>
        public Worker_CanChangeMenu()
        {
        }
    }
}
