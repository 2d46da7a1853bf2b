/*
 * Counts per-newsletter statistics by filling one SQL template with an extra WHERE condition. The
 * template counts distinct email addresses among a newsletter's sendout rows, left-joined to
 * ns_TrackingItems on email and newsletter. Each recipient therefore counts at most once, however
 * many tracking rows they have. GetClickSummery instead groups tracking rows by URL.
 */
using System.Collections.Generic;
using NewsletterStudio.Core;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public class PPAnalyticsRepository : PPRepositoryBase, IAnalyticsRepository
    {
        private string _sqlCountWithWhere;

        public PPAnalyticsRepository() : base()
        {
            // The {0} slot takes an extra condition that starts with "and", and an empty string
            // counts every recipient. The left join keeps recipients with no tracking rows, while
            // conditions on ti columns keep only those with a matching tracking row.
            _sqlCountWithWhere = "select count(*) FROM ( SELECT Distinct(eti.Email) FROM ns_EmailTrackingItems eti LEFT OUTER JOIN ns_TrackingItems ti on ti.Email = eti.Email and ti.NewsletterId = eti.Newsletter_Id where eti.Newsletter_Id=@NewsletterId {0}) x";
        }

        private int GetCount(string sql, int newsletterId)
        {
            // The anonymous object binds the named @NewsletterId parameter, which the template and
            // the extra condition may each use.
            return _db.ExecuteScalar<int>(new Sql(sql, new { NewsletterId = newsletterId }));
        }

        public virtual int CountRecivers(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "");
            
            return GetCount(sql, newsletterId);
        }

        public virtual int CountSent(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "and eti.Status = 3");
            return GetCount(sql, newsletterId);
        }

        public virtual int CountErrors(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "and eti.Status = 2");
            return GetCount(sql, newsletterId);
        }

        public virtual int CountOpened(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "and ti.NewsletterId = @NewsletterId and ti.TrackingType = 2");
            return GetCount(sql, newsletterId);
        }

        public virtual int CountClicks(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "and ti.NewsletterId = @NewsletterId and ti.TrackingType = 1");
            return GetCount(sql, newsletterId);
        }

        public virtual int CountUnsubscribe(int newsletterId)
        {
            var sql = string.Format(_sqlCountWithWhere, "and ti.NewsletterId = @NewsletterId and ti.Url LIKE '%unsubscribe.aspx%'");
            return GetCount(sql, newsletterId);
        }

        public virtual IList<ClickSummeryViewModel> GetClickSummery(int newsletterId)
        {
			// The inner query leaves one row per email and URL, so the outer count gives the
			// number of distinct clickers per link. For example, three clicks by one address and
			// one by another on the same URL give ClickCount 2. Null, unsubscribe and render URLs
			// are left out.
			var sql = "select url, count(email) as ClickCount\r\n" +
                    "from (\r\n" +
                        "select email, url\r\n" +
                        "from ns_TrackingItems\r\n" +
                        "where NewsletterId = @0\r\n\t\t                      AND url IS NOT NULL\r\n" +
                              "AND url NOT LIKE '%unsubscribe.aspx%'\r\n" +
                              "AND url NOT LIKE '%rendernewsletter.aspx%'\r\n" +
                              "AND url NOT LIKE '%newsletterrender.aspx%'\r\n" +
                        "group by email, url\r\n" +
                    ") x\r\n" +
                    "group by url";

            return _db.Fetch<ClickSummeryViewModel>(sql, newsletterId);
        }
    }
}
