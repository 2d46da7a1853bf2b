/*
 * Enumerable list of subscribers that accepts a new entry only when its email is valid and not
 * already present.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NewsletterStudio.Core.Model
{
    public class SubscriberList : IEnumerable<Subscriber>
    {
        private List<Subscriber> _list;

        public SubscriberList()
        {
            this._list = new List<Subscriber>();
        }

        public SubscriberList(List<Subscriber> list)
        {
            // The passed list is used directly, neither copied nor deduplicated, so later adds
            // also show up in the caller's list.
            this._list = list;
        }

        public bool CanAccept(string email)
        {
            // Denied if email not valid
            if (Common.IsValidEmail(email) == false)
                return false;

            // Denied if email is in collection
            if (this._list.Any(x => x.Email == email))
                return false;

            return true;
        }

        /// <summary>
        /// Returns false without adding when CanAccept rejects the email.
        /// </summary>
        public bool Add(Subscriber subscriber)
        {
            if (this.CanAccept(subscriber.Email))
            {
                this._list.Add(subscriber);
                return true;
            }

            return false;
        }
        
        public IEnumerator<Subscriber> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
