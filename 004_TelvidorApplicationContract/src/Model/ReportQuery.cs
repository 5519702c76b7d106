/*
 * Root of the report query hierarchy, holding the From/To DateTime range that every derived query
 * shares.
 */
using System;

namespace Telvidor.Application.Contract.Model
{
    public class ReportQuery
    {
        public DateTime From { get; set; }
        
        public DateTime To { get; set; }
    }
}
