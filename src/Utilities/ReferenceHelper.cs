/*
 * Static text helpers for Reference and Creator records from the service contracts, giving a
 * reference's type string and a display list of creator names.
 */
using lormeZo.Service.Contracts.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lormezo.Core.Utilities
{
    public static class ReferenceHelper
    {
        [Obsolete]
        public static string GetReferenceString(lormeZo.Service.Contracts.Data.Reference reference, bool includeHtmlTags)
        {
            return GetReferenceString(reference, includeHtmlTags, false);
        }

        [Obsolete]
        public static string GetReferenceString(Reference reference, bool includeHtmlTags, bool shortFormat)
        {
            return "-";
        }

        private static string MakeCommaSeparated(string[] array)
        {
            StringBuilder sBuilder = new StringBuilder();
            bool first = true;

            foreach (string item in array)
            {
                if (item == null || item == string.Empty)
                {
                    continue;
                }
                if (!first)
                    sBuilder.Append(", ");
                else
                    first = false;

                sBuilder.Append(item);
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Returns ReferenceType unchanged; reference must not be null.
        /// </summary>
        public static string GetReferenceTypeString(Reference reference)
        {
            return reference.ReferenceType;
        }

        /// <summary>
        /// A null or empty list gives an empty string. Each creator becomes "Last, First", or
        /// whichever of the two names is present, or "-" when both are empty, and the entries are
        /// joined by "; ". For example, {Lastname A, Firstname B} and {Firstname C} give "A, B; C".
        /// A null entry in the list throws NullReferenceException.
        /// </summary>
        public static string GetCreatorsNames(List<lormeZo.Service.Contracts.Data.Creator> creators)
        {
            StringBuilder builder = new StringBuilder();
            if (creators != null && creators.Any())
            {
                bool first = true;
                foreach (Creator creator in creators)
                {
                    // The separator goes before every creator but the first, so a creator shown as
                    // "-" still takes a slot.
                    if (!first)
                        builder.Append("; ");
                    else
                        first = false;

                    if (!string.IsNullOrEmpty(creator.Lastname) && !string.IsNullOrEmpty(creator.Firstname))
                        builder.Append(creator.Lastname + ", " + creator.Firstname);
                    else if (!string.IsNullOrEmpty(creator.Lastname))
                        builder.Append(creator.Lastname);
                    else if (!string.IsNullOrEmpty(creator.Firstname))
                        builder.Append(creator.Firstname);
                    else
                        builder.Append("-");
                }
            }
            return builder.ToString();
        }
    }
}
