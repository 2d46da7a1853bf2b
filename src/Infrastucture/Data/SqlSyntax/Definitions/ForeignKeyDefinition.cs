/*
 * Holds the parts of one foreign key for the syntax providers to render. The constructor starts
 * both column lists empty, so callers can add to them directly.
 */
using System.Collections.Generic;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    /// <summary>
    /// ForeignTable.ForeignColumns refer to PrimaryTable.PrimaryColumns.
    /// </summary>
    public class ForeignKeyDefinition
    {
        public ForeignKeyDefinition()
        {
            ForeignColumns = new List<string>();
            PrimaryColumns = new List<string>();
        }

        public string Name { get; set; }
        public string ForeignTable { get; set; }
        public List<string> ForeignColumns { get; set; }
        public string PrimaryTable { get; set; }
        public List<string> PrimaryColumns { get; set; }
    }
}
