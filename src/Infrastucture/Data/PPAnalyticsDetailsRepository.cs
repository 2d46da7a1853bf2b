/*
 * Reads per-newsletter analytics from ns_TrackingItems and ns_EmailTrackingItems through the _db
 * adaptor that PPRepositoryBase sets up. GetViewBy builds one page of per-recipient rows. It picks
 * the SQL Server or MySQL form of the page query and chooses one filter fragment from paramName
 * and paramValue. It then splices that same fragment into both the page query and its count query
 * and hands both to _db.Page. The other two methods are single queries: one returns a newsletter's
 * distinct tracked URLs, and the other counts distinct emails for one tracking type within a date
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture.Data.Detection;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public class PPAnalyticsDetailsRepository : PPRepositoryBase, IAnalyticsDetailsRepository
    {
        #region IAnalyticsDetailsRepository Members
        public virtual IEnumerable<string> GetUrlsByNewsletterId(int newsletterId)
        {
            // Rows with a null Url are left out, so tracking rows without a link add nothing, and
            // DISTINCT returns each URL once.
            var sql = "select distinct(Url) from ns_TrackingItems where NewsletterId= @NewsletterId and Url is not null";

            return _db.Query<string>(sql, new { NewsletterId = newsletterId });
        }

        /// <summary>
        /// paramName "status" with paramValue opened, clicked, unsubscribed, error or notopened
        /// narrows the list. "click" keeps recipients with a URL containing paramValue, and "text"
        /// keeps those whose email or name contains it. Any other paramName, or an unknown status
        /// value, leaves the newsletter's recipients unfiltered.
        /// </summary>
        public virtual AnalyticsDetailsViewModel GetViewBy(int newsletterId, string paramName, string paramValue, IPager page)
        {
            // The inner select joins each recipient to its tracking rows and keeps rownumber 1 per
            // Email, so a recipient with several tracking rows appears once. The outer ROW_NUMBER
            // by Name then cuts the page with StartRow exclusive and EndRow inclusive, e.g. 20 and
            // 30 give rows 21 to 30. Clicks counts type 1 rows, and TrackStatus is the type of the
            // lowest-Id row. UrlEncoder joins the recipient's URLs sorted with '|' (STUFF strips
            // the leading bar), and {0} is the filter slot.
            string sql = @";WITH MyPage AS (

                    SELECT eti.Email, 
	                       eti.Name, 
	                       eti.[Status],
                           eti.Error,
	                       (select COUNT(Id) from ns_TrackingItems where NewsletterId = eti.Newsletter_Id and TrackingType=1 and Email=eti.Email) as Clicks,
                           (select top 1 TrackingType from ns_TrackingItems where NewsletterId = eti.Newsletter_Id and Email=eti.Email ORDER BY id) as TrackStatus,
		                    STUFF( 
				                    (
					                       SELECT '|' + Url
					                       FROM ns_TrackingItems M
					                       WHERE M.Email = eti.Email AND
					                       M.NewsletterId = eti.Newsletter_Id
					                       ORDER BY Url
					                       FOR XML PATH('')
				                       ), 1, 1, ''
			                    ) AS UrlEncoder,
                     ROW_NUMBER() OVER (ORDER BY eti.Name) AS RowNumber
                    FROM (  SELECT eti.Id, eti.Name, eti.Status, eti.Email,eti.Error, eti.Newsletter_Id, row_number() over (partition by eti.Email order by name) as rownumber 
                            FROM ns_EmailTrackingItems eti LEFT OUTER JOIN ns_TrackingItems ti on ti.Email = eti.Email and ti.NewsletterId = eti.Newsletter_Id where eti.Newsletter_Id=@NewsletterId {0}) as eti 
                    WHERE rownumber = 1
                    )
                    SELECT Email, Name, Status, Error, Clicks, TrackStatus, UrlEncoder
                    FROM MyPage
                    WHERE RowNumber > @StartRow AND RowNumber <= @EndRow
                    ORDER BY Name
                    ";
            // MySQL has no TOP, FOR XML PATH or [] quoting: the same query in its form, LIMIT 1
            // for the earliest row and GROUP_CONCAT for "a|b".
            if (DatabaseFactory.GetConnectionType().Type == DatabaseType.MySql)
            {
                sql = @"WITH MyPage AS (
                    SELECT eti.Email,
                           eti.Name,
                           eti.`Status`,
                           eti.Error,
                           (select COUNT(Id) from ns_TrackingItems where NewsletterId = eti.Newsletter_Id and TrackingType=1 and Email=eti.Email) as Clicks,
                           (select TrackingType from ns_TrackingItems where NewsletterId = eti.Newsletter_Id and Email=eti.Email ORDER BY id LIMIT 1) as TrackStatus,
                           (SELECT GROUP_CONCAT(Url ORDER BY Url SEPARATOR '|') FROM ns_TrackingItems M WHERE M.Email = eti.Email AND M.NewsletterId = eti.Newsletter_Id) AS UrlEncoder,
                     ROW_NUMBER() OVER (ORDER BY eti.Name) AS RowNumber
                    FROM (  SELECT eti.Id, eti.Name, eti.`Status`, eti.Email,eti.Error, eti.Newsletter_Id, row_number() over (partition by eti.Email order by name) as rownumber 
                            FROM ns_EmailTrackingItems eti LEFT OUTER JOIN ns_TrackingItems ti on ti.Email = eti.Email and ti.NewsletterId = eti.Newsletter_Id where eti.Newsletter_Id=@NewsletterId {0}) as eti 
                    WHERE rownumber = 1
                    )
                    SELECT Email, Name, `Status`, Error, Clicks, TrackStatus, UrlEncoder
                    FROM MyPage
                    WHERE RowNumber > @StartRow AND RowNumber <= @EndRow
                    ORDER BY Name";
            }
            // Count query
            string countQuery = "select count(Distinct(eti.Email)) FROM ns_EmailTrackingItems eti LEFT OUTER JOIN ns_TrackingItems ti on ti.Email = eti.Email and ti.NewsletterId = eti.Newsletter_Id where eti.Newsletter_Id=@NewsletterId {0}";
            // Stays empty unless a known filter matches, so {0} vanishes from both queries and
            // every recipient of the newsletter is listed.
            string customSQLFilters = "";

            // Filter status                        
            if (paramName == "status")
            {
                // Each case tests the joined ti row, so a recipient matches when at least one of
                // its tracking rows meets the condition; the dedupe by Email then still shows it
                // once.
                switch (paramValue)
                {
                    case "opened":
                        customSQLFilters = "and ti.NewsletterId = @NewsletterId and ti.TrackingType = 2";
                        break;
                    case "clicked":
                        customSQLFilters = "and ti.NewsletterId = @NewsletterId and ti.TrackingType = 1";
                        break;
                    case "unsubscribed":
                        customSQLFilters = "and ti.NewsletterId = @NewsletterId and ti.Url LIKE '%unsubscribe.aspx%'";
                        break;
                    case "error":
                        customSQLFilters = "and eti.Status=2";
                        break;
                    case "notopened":
                        // Keeps recipients with Status 3 for whom the LEFT JOIN found no tracking
                        // row at all.
                        customSQLFilters = "and eti.Status = 3 and ti.Id is null";
                        break;
                }
            }
            // paramName can equal only one value, so this chain never overrides a status filter.
            if (paramName == "click")
            {                
                customSQLFilters = "and ti.NewsletterId = @NewsletterId and ti.Url LIKE @FreeText";
            }
            else if (paramName == "text")
            {
                customSQLFilters = "and (eti.Email LIKE @FreeText or eti.Name LIKE @FreeText)";
            }
                
            // The same filter string fills both queries, so the count and the page use identical
            // conditions. FreeText is always bound, wrapped for a substring LIKE, e.g. "promo"
            // becomes "%promo%"; it is simply ignored when the filter does not mention it.
            var countQueryFilter = new Sql(string.Format(countQuery, customSQLFilters), new { NewsletterId = newsletterId, FreeText = "%" + paramValue + "%" });
            var filter = new Sql(string.Format(sql, customSQLFilters), new { NewsletterId = newsletterId, StartRow = page.StartRow, EndRow = page.EndRow, FreeText = "%" + paramValue + "%" });

            // The count query's result becomes TotalItemsCount, while the page's rows come from
            // the StartRow and EndRow bounds written into the SQL.
            var data = _db.Page<AnalyticsDetailsItemViewModel>(page.Page, page.PageSize, countQueryFilter, filter);

            return new AnalyticsDetailsViewModel()
            {
                Items = data.Items.ToList(),
                TotalItemsCount = data.TotalItems,
                Pager = page
            };
        }

        /// <summary>
        /// Counts distinct emails among the matching tracking rows. Both date bounds are inclusive.
        /// </summary>
        public virtual int CountUniqueBy(int newsletterId, int trackingType, DateTime startCompare, DateTime endCompare)
        {
            // Positional placeholders @0 to @3 take the four arguments in order; an email tracked
            // several times in the window is counted once.
            var sql = new Sql("SELECT Count(DISTINCT Email) FROM ns_TrackingItems WHERE NewsletterId = @0 " +
                               "AND TrackingType = @1 " +
                               "AND CreatedDate >= @2 " +
                               "AND CreatedDate <= @3",
                               newsletterId,
                               trackingType,
                               startCompare,
                               endCompare);

            return _db.ExecuteScalar<int>(sql);
        }
        #endregion
    }
}
