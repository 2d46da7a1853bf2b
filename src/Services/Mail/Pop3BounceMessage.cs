/*
 * Parses one downloaded bounce mail into a subject, the address that bounced and a bounce type.
 * CreateMessage makes an entry holding only the POP3 id. ProcessRawBody receives the full raw text
 * and extracts fields with regular expressions through a fixed chain of fallbacks. It then calls
 * FigureOutBounceType, which tests keyword lists against the diagnostic line, the subject and the
 * body. The Has extension supplies the case-insensitive substring test used by every keyword
 * check.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Services.Mail
{
    public class Pop3BounceMessage : IBounceMessage
    {
        public int Id { get; set; }
        public string Subject { get; set; }
        public string ReceiverEmail { get; set; }
        public bool Downloaded { get; set; }
        public string RawBody { get; set; }
        public BounceType BounceType { get; set; }
        public bool Deleted { get; set; }

        public static IBounceMessage CreateMessage(int id)
        {

            return new Pop3BounceMessage { Id = id, Downloaded = false};
        }

        public void ProcessRawBody(string rawBody)
        {
            // An empty body leaves every field unset and Downloaded false.
            if (string.IsNullOrEmpty(rawBody)) return;
            RawBody = rawBody;

            var pattern = "Subject: (.+)";
            // Takes the rest of the first line starting with "Subject: ". Without a match the
            // group value is an empty string rather than null, so the Has calls on Subject later
            // always get a string.
            Subject = Regex.Match(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled).Groups[1].Value;

            // The address the bounce was delivered to; the To fallbacks below skip it so it is not
            // taken as the failed recipient.
            pattern = "Envelope-to(.*?) <?(\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}\\b)>?";
            // Group 2 is the address itself, with or without angle brackets; it is empty when no
            // Envelope-to header exists.
            var bounceMailBox = Regex.Match(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled).Groups[2].Value;

            pattern = "Final-Recipient(.*?) <?(\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}\\b)>?";
            // An address from a Final-Recipient field of a delivery status report is preferred
            // over every fallback.
            ReceiverEmail = Regex.Match(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled).Groups[2].Value;

            if (string.IsNullOrEmpty(ReceiverEmail))
            {
                pattern = "To: *.*?<?(\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}\\b)>?";
                // Every To: match is visited and the assignment repeats, so the last address that
                // differs from the bounce mailbox wins. The pattern also matches inside header
                // names ending in "to:", such as Envelope-to, which is why that mailbox is
                // excluded.
                foreach (Match m in Regex.Matches(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled))
                {
                    if (m.Groups[1].Value != bounceMailBox)
                    {
                        ReceiverEmail = m.Groups[1].Value;
                    }
                }
            }

            //try other types
            if (string.IsNullOrEmpty(ReceiverEmail))
            {
                // Next fallback: the address at the end of the first From: line, after a space.
                pattern = "From: .* <?(\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}\\b)>?";
                ReceiverEmail = Regex.Match(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled).Groups[1].Value;
            }

            //try other types
            if (string.IsNullOrEmpty(ReceiverEmail))
            {
                pattern = "To: .* <?(\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}\\b)>?";
                var result = Regex.Matches(rawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled)
                                  .Cast<Match>()
                                  .Where(match => match.Groups[1].Value != bounceMailBox)
                                  .GroupBy(match => match.Groups[1].Value)
                                  .OrderByDescending(gr => gr.Count())
                                  .Select(gr => new { Value = gr.Key.ToString(), Count = gr.Count() });

                if(result.Count() > 0) ReceiverEmail = result.First().Value;

            }

            // Classification runs on this instance after the fields are set, since it reads
            // RawBody and Subject.
            BounceType = FigureOutBounceType(this);
            Downloaded = true;
        }

        
        public BounceType FigureOutBounceType(IBounceMessage message)
        {
            // Matches the header name and everything up to the end of that line.
            var pattern = "Diagnostic-Code:([^\\r\\n]*)";
            Match match = Regex.Match(message.RawBody, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string diagnosticCode = "";
            if (match.Success)
            {
                // Group 0 keeps "Diagnostic-Code:" and the rest of its line, so the codes below
                // match the diagnostic line only.
                diagnosticCode = match.Groups[0].Value;
            }
            if(!string.IsNullOrEmpty(diagnosticCode))
            {
                // Hard codes are tested before 552 and matched as substrings anywhere in the line.
                // So "Diagnostic-Code: smtp; 550 ... 552" is hard, while "Diagnostic-Code: smtp;
                // 552 Mailbox full" reaches the soft check.
                string[] hardBounces = {"550", "550", "442", "554", "not found", "unknown user", "delivery failed", 
                                            "service error", "501", "511", "553", "user unknown", "deactiv", "loops back to myself", "x-unix; 73"};

                foreach (var hardBounce in hardBounces)
                {
                    if (diagnosticCode.Has(hardBounce))
                    {
                        return BounceType.HardBounce;
                    }
                }
                //is soft bounce
                if(diagnosticCode.Has("552"))
                {
                    return BounceType.SoftBounce;
                }

                
            }

            //check softbounces by subject
            var outOfOfficeSubjects = new[]{ "Out of Office",
                                                "out of the office",
                                                "I will be away from",
                                                "ON MATERNITY LEAVE"};

            // When the diagnostic line decides nothing, the subject is tested next. Out-of-office
            // phrases give a soft bounce before the failure subjects are tried.
            foreach (var subject in outOfOfficeSubjects)
            {
                if(message.Subject.Has(subject))
                   return BounceType.SoftBounce;
            }

            var hardBouncesSubjects = new[] {"Undeliverable",
                                                "Mail Delivery Failure"};
            
            foreach (var subject in hardBouncesSubjects)
            {
                if(message.Subject.Has(subject))
                   return BounceType.HardBounce;
            }

            // Body checks come last: quota phrases first (soft), then delivery-failure phrases
            // (hard). The first list that matches decides.
            var quotaBounceString = new[] {"exceeded the allowed mailboxquota", "has been delivered to the recipient", "over quota", "mailbox contains too much data"};

            foreach (var str in quotaBounceString)
            {
                if(message.RawBody.Has(str))
                {
                    return BounceType.SoftBounce;
                }
            }

            // One phrase contains a CRLF and matches only where the raw body has that exact line
            // break between "not" and "be".
            var hardBounceString = new[] {
                                        "account does not exist",
                                        "could not be delivered",
                                        "Undeliverable mail",
                                        "Failed to deliver to",
                                        "failure notice",
                                        "Delivery to the following recipients failed",
                                        "trouble delivering your message",
                                        "message could not\r\nbe delivered",
                                        "delivery time expired"
                                        }; 
            foreach (var str in hardBounceString)
            {
                if(message.RawBody.Has(str))
                {
                    return BounceType.HardBounce;
                }
            }
            // Reached when no keyword from any list occurs in the diagnostic line, subject or
            // body.
            return BounceType.Unknown;
        }

    }

    public static class CustomExtentions
    {
        /// <summary>
        /// Ordinal, case-insensitive containment: true when searchString occurs anywhere in str.
        /// </summary>
        public static bool Has(this string str, string searchString) { return str.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) > -1; }
    }
}
