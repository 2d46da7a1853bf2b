/*
 * Pairs the text read from a file with the encoding it was read as.
 */
using System.Text;

namespace NewsletterStudio.Core.IO
{
    public class ReadFileResult
    {
        public string Content { get; set; }

        public Encoding Encoding { get; set; }
    }
}
