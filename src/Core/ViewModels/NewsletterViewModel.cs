/*
 * Holds a newsletter for the editor and lists. It carries raw dates and status plus derived
 * read-only values: a formatted schedule date, a status name and a folder bucket. The properties
 * collection starts empty. The folder bucket depends on a cutoff captured once, when the instance
 * is constructed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.ViewModels
{
    public class NewsletterViewModel
    {
        /// <summary>
        /// The cutoff is taken once, when the instance is created, as 90 days before that moment.
        /// An instance that is kept around keeps comparing against its creation-time cutoff.
        /// </summary>
        private DateTime compareDate = DateTime.Now.AddDays(-90);

        public NewsletterViewModel()
        {
            Properties = new List<PropertyValueViewModel>();
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("sentDate")]
        public DateTime? SentDate { get; set; }

        [JsonProperty("scheduledSendDate")]
        public DateTime? ScheduledSendDate { get; set; }

        [JsonProperty("scheduledSendDateText")]
        public string ScheduledSendDateText
        {
          get
          {
            if (ScheduledSendDate == null)
              return null;

            return ScheduledSendDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
          }
        }
    

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("statusName")]
        public string StatusName
        {
            // The text comes from the NewsletterStatus lookup for the numeric Status, so both
            // serialized fields stay consistent.
            get { return NewsletterStatus.GetStringFor(Status); }
        }

        [JsonProperty("skinAlias")]
        public string SkinAlias { get; set; }

        [JsonProperty("subscriptionAlias")]
        public string SubscriptionAlias { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("contentNodeId")]
        public int? ContentNodeId { get; set; }

        [JsonProperty("initialized")]
        public bool Initialized { get; set; }

        [JsonProperty("folderName")]
        public string FolderName {
            get
            {
                // A completed newsletter is sorted by the Created date, not SentDate. If it was created within
                // the last 90 days it goes to "sent", otherwise to "archive".
                if (Status == NewsletterStatus.Completed)
                {
                    // The comparison is inclusive: a Created exactly equal to the cutoff still
                    // counts as sent.
                    if (Created >= compareDate)
                    {
                        return "sent";
                    }
                    else if (Created < compareDate)
                    {
                        return "archive";
                    }
                }
                else
                {
                    // It's a draft newsletter
                    return "draft";
                }

                return "";
            }
        }

        [JsonProperty("properties")]
        public List<PropertyValueViewModel> Properties { get; set; }

        /// <summary>
        /// An Id of 0 marks a newsletter as new, and the default int value is 0.
        /// </summary>
        public bool IsNew()
        {
            return Id == 0;
        }
    }

    /// <summary>
    /// Describes one editable property shown in the editor: label, description, view, an untyped
    /// config object, a hide-label flag, its string value and its alias.
    /// </summary>
    public class PropertyValueViewModel
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("view")]
        public string View { get; set; }

        [JsonProperty("config")]
        public object Config { get; set; }

        [JsonProperty("hideLabel")]
        public bool HideLabel { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("propertyAlias")]
        public string PropertyAlias { get; set; }
    }
}
