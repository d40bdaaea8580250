/*
 * Bibliographic record with creation and modification stamps. Date is free text, so a date written
 * in any form fits it. AccessDate and the stamps are nullable DateTime values, so they hold either
 * a parsed value or nothing.
 */
using System;

namespace lormeZo.Service.Contracts.Data
{
    public class Reference
    {
        public string Id { get; set; }
        public string ReferenceType { get; set; }
        public string Title { get; set; }
        public string AbstractNote { get; set; }
        public string Edition { get; set; }
        public string ISBN { get; set; }
        public string Language { get; set; }
        public string Number { get; set; }
        public string Pages { get; set; }
        public string Publisher { get; set; }
        public string Section { get; set; }
        public string Url { get; set; }
        public string Volume { get; set; }
        public string Date { get; set; }
        public DateTime? AccessDate { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string ModifyUser { get; set; }
        public DateTime? ModifyDate { get; set; }
    }
}
