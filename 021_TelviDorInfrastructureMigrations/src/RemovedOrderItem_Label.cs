#pragma warning disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class RemovedOrderItem_Label : Migration
    {
        /// <summary>
        /// The empty constructor only runs the base Migration constructor, which it calls
        /// implicitly.
        /// </summary>
        public RemovedOrderItem_Label()
        {
        }
    }
}
