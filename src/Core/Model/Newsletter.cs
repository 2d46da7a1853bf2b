/*
 * Newsletter record, with checks that decide whether it can be sent. ValidForSending runs the
 * content checks first and adds the subscriber-list check only when they pass. Every failed check
 * appends a message to a shared error list.
 */
using System;
using System.Collections.Generic;

namespace NewsletterStudio.Core.Model
{
    public class Newsletter
    {
        /// <summary>
        /// A new newsletter starts as Created, dated now in local time. Its body, sender address
        /// and subject are empty strings, not null.
        /// </summary>
        public Newsletter()
        {
            this.CreatedDate = DateTime.Now;
            this.MessageBody = "";
            this.EmailFrom = "";
            this.EmailSubject = "";
            this.Status = Model.NewsletterStatus.Created;
        }

        public int Id { get; set; }
        public string MessageBody { get; set; }
        public string Name { get; set; }
        public string EmailSubject { get; set; }
        public string SubscriptionAlias { get; set; }
        public DateTime CreatedDate { get; set; }
        public int Status { get; set; }
        public string SenderName { get; set; }
        public string EmailFrom { get; set; }
        public string SkinAlias { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime? ScheduledSendDate { get; set; }
        public int? CreatedByUserId { get; set; }
        public string ErrorMessage { get; set; }
        public int? ContentNodeId { get; set; }
        public bool Initialized { get; set; }

        public bool ValidForSending()
        {            
            var errs = new List<string>();            
            // For callers that only need the verdict; the messages are discarded.
            return this.ValidForSending(ref errs);            
        }

        public bool ValidForSending(ref List<string> errs)
        {
            bool valid = this.ValidForSubscription(ref errs);
            
            // A null or empty SubscriptionAlias means no list.
            if(valid && string.IsNullOrEmpty(this.SubscriptionAlias))
                errs.Add("No subscriberlist was selected");

            // Counts every entry in errs, so a list passed in with earlier messages always yields
            // false.
            return errs.Count == 0;
        }

        public bool ValidForSubscription(ref List<string> errs)
        {
            // Example: EmailFrom "", Subject "Hi" and MessageBody "" add two messages and return
            // false, so ValidForSending skips the list check.
            if (string.IsNullOrWhiteSpace(this.EmailFrom) || !Common.IsValidEmail(this.EmailFrom))
                errs.Add("E-mail from address must be a valid email");

            if (string.IsNullOrWhiteSpace(this.EmailSubject))
                errs.Add("Subject can't be empty");

            if (string.IsNullOrWhiteSpace(this.MessageBody))
                errs.Add("Message body can't be empty");

            return errs.Count == 0;
        }
    }
}
