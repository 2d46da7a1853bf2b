/*
 * One recipient's send record for a newsletter, with extra data kept both as a JSON string for
 * storage and as a dictionary for code. The two properties share two backing fields. Setting the
 * string clears the dictionary, and each side parses or serializes through the shared JSON
 * serializer on demand.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Core.Model
{
    public class EmailTrackingItem
    {
        private Dictionary<string, object> _data;
        private string _customData;

        public EmailTrackingItem()
        {
        }

        public int Id { get; set; }
        public int Newsletter_Id { get; set; }
        public string SubscriberId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Error { get; set; }
        public int Status { get; set; }
        public DateTime? SendDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public string SubscriptionAlias { get; set; }
        public string CustomData
        {
            get
            {
                var data = this.Data;
                if (data.Count == 0)
                {
                    return string.Empty;
                }
                // Reserialized on every read, so changes made to the Data dictionary show up here.
                // An empty dictionary gives an empty string, not "{}".
                this._customData = GlobalFactory.Current.JsonSerializer.Serialize(data);
                return this._customData;
            }
            set
            {
                this._customData = value;
                // Clearing the cached dictionary makes the next Data read parse the new string.
                this._data = null;
            }
        }
        /// <summary>
        /// PetaPoco's Ignore keeps this out of column mapping; CustomData is the mapped form.
        /// </summary>
        [Ignore]
        public Dictionary<string, object> Data
        {
            get
            {
                if (this._data == null)
                {
                    if (string.IsNullOrEmpty(_customData))
                    {
                        this._data = new Dictionary<string, object>();
                    }
                    else
                    {
                        try
                        {
                            this._data = GlobalFactory.Current.JsonSerializer.Deserialize<Dictionary<string, object>>(this._customData);
                        }
                        catch (Exception)
                        {
                            // Unparsable JSON yields an empty dictionary, so the next CustomData
                            // read returns an empty string and the old text is dropped.
                            this._data = new Dictionary<string, object>();
                        }
                    }
                }
                return this._data;
            }
            set
            {
                this._data = value;
            }
        }
    }
}
