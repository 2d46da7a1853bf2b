/*
 * Stores and reads tracking rows in ns_TrackingItems by Id, NewsletterId and Email through the _db
 * adaptor, quoting TrackingType with the syntax provider from PPRepositoryBase. The two CountBy
 * overloads count one recipient's rows of one tracking type for a newsletter, one of them only
 * within a recent window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.Interfaces.Data;

namespace NewsletterStudio.Infrastucture.Data
{
    public class TrackingItemRepository : PPRepositoryBase, ITrackingItemRepository
    {
        #region ITrackingItemRepository Members
        /// <summary>
        /// Returns the new Id after an insert but the updated row count after an update.
        /// </summary>
        public virtual int Save(TrackingItem trackingItem)
        {
            if (trackingItem.Id == 0)
            {
                _db.Insert("ns_TrackingItems", "Id", trackingItem);

                return trackingItem.Id;
            }
            else
            {
                return _db.Update("ns_TrackingItems", "Id", trackingItem);
            }
        }

        /// <summary>
        /// Returns true whether or not a row with that Id existed.
        /// </summary>
        public virtual bool Remove(int id)
        {
            _db.Execute("DELETE FROM ns_TrackingItems WHERE Id = @0", id);

            return true;
        }

        public virtual TrackingItem GetById(int id)
        {
            return _db.First<TrackingItem>("SELECT * FROM ns_TrackingItems WHERE Id = @0", id);
        }

        public virtual bool RemoveByNewsletterId(int newsletterId)
        {
            _db.Execute("DELETE FROM ns_TrackingItems WHERE NewsletterId = @0", newsletterId);

            return true;
        }

        public virtual int CountBy(int newsletterId, string email, int trackingType, int minutesSinceOpen)
        {
            // The window starts at the server's local time minus the minutes, e.g. 30 at 12:00
            // gives 11:30. CreatedDate must be strictly later, so a row stamped exactly at the
            // start is not counted.
            var startDate = DateTime.Now.AddMinutes( 0 - minutesSinceOpen);

            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_TrackingItems WHERE NewsletterId=@0 AND Email = @1 AND " + Syntaxt.GetQuotedName("TrackingType") + " = @2 AND CreatedDate > @3",
                                            newsletterId,
                                            email,
                                            trackingType,
                                            startDate);
        }

        public virtual int CountBy(int newsletterId, string email, int trackingType)
        {
            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_TrackingItems WHERE NewsletterId=@0 AND Email = @1 AND " + Syntaxt.GetQuotedName("TrackingType") + " = @2",
                                            newsletterId,
                                            email,
                                            trackingType);
        }

        /// <summary>
        /// Returns every tracking row of that recipient for the newsletter, of any type, in no set
        /// order.
        /// </summary>
        public virtual IList<TrackingItem> GetBy(int newsletterId, string email)
        {
            return _db.Fetch<TrackingItem>("SELECT * FROM ns_TrackingItems WHERE NewsletterId = @0 AND Email = @1",
                                            newsletterId,
                                            email);
        }
        #endregion
    }
}
