/*
 * Imports subscribers from an uploaded text file into one mailing list. ImportFileFromPath stores
 * the list id in a field that every parser reads and picks a parser by the numeric import type. It
 * then hands the parsed list to a SubscriberService and logs how many rows were added and how long
 * the import took. Each parser reads the stream with the encoding from GetFileEncoding and skips
 * entries that SubscriberList.CanAccept rejects. Each new subscriber is marked FromImport with the
 * current time.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Text;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces.Data;

using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture.Services.DTO;

#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class ImportSubscribersFileService
    {
        private readonly ISubscriberRepository _subscriberRepository;

        /// <summary>
        /// Set at the start of ImportFileFromPath and read by every parser; the parsers are private
        /// and are only called after it is set.
        /// </summary>
        private int _mailingListId;
        public ImportSubscribersFileService(ISubscriberRepository subscriberRepository)
        {
            _subscriberRepository = subscriberRepository;
        }

        public AddListOfSubscribersResponse ImportFileFromPath(ImportSubscibersFileDTO fileDto)
        {
            _mailingListId = fileDto.MailingListId;

            var now = DateTime.Now;
            var subscibers = new SubscriberList();
            
            // Type codes match the keys in ImportSubscribersTypes. Codes 0 and 1 are email lists
            // with a single separator, 2 is one email per line, 3 and 4 are name plus email per
            // line, and 5 is first name, last name and email. An unknown code leaves the list
            // empty.
            switch (fileDto.ImportSubscribersType)
            {
                case 0:
                    subscibers = ProcessSeparatedBySign(fileDto.FileStream, ',');
                    break;
                case 1:
                    subscibers = ProcessSeparatedBySign(fileDto.FileStream, ';');
                    break;
                case 2:
                    subscibers = ProcessOneEmailPerRow(fileDto.FileStream);
                    break;
                case 3:
                    subscibers = ProcessOneNameAndEmailPerRow(fileDto.FileStream, ';');
                    break;
                case 4:
                    subscibers = ProcessOneNameAndEmailPerRow(fileDto.FileStream, ',');
                    break;
                case 5:
                    subscibers = ProcessOneFirstLastEmailPerRow(fileDto.FileStream, ',');
                    break;
               
            }

            // The service is built on the global factory's subscriber repository, not on the one
            // passed to this class's constructor.
            var service = new SubscriberService(GlobalFactory.Current.SubscriberRepository);

            var response = service.AddListOfSubscribers(subscibers);

            // The log line gives RealAddCount and the time elapsed since the import began.
            umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.System, 0, string.Format("Added {0} rows in {1}", response.RealAddCount, DateTime.Now.Subtract(now)));
            return response;
        }

        private SubscriberList ProcessOneFirstLastEmailPerRow(Stream fileStream, char sign)
        {
            var subscibers = new SubscriberList();
            string line = null;

            TextReader tr = new StreamReader(fileStream, GetFileEncoding(fileStream));

            while ((line = tr.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                // Empty fields are dropped by the split, so a row like a,,b,c still counts as
                // three fields.
                var items = line.Split(new[] { sign }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Count() != 3) continue;
                var email = items[2].Replace("\"", "").Trim();

                if (items.Count() == 3 && subscibers.CanAccept(email))
                {
                    subscibers.Add(new Subscriber()
                    {
                        Status = SubscriberStatus.FromImport,
                        SubscriptionId = _mailingListId,
                        SubscribeDate = DateTime.Now,
                        Name = items[0].Replace("\"", "") + " " + items[1].Replace("\"", ""),
                        Email = email
                    });
                }
            }
            tr.Close();
            return subscibers;
        }
        private SubscriberList ProcessOneNameAndEmailPerRow(Stream fileStream, char sign)
        {
            var subscibers = new SubscriberList();
            string line = null;

            TextReader tr = new StreamReader(fileStream, GetFileEncoding(fileStream));

            while ((line = tr.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                var items = line.Split(new[] { sign }, StringSplitOptions.RemoveEmptyEntries);
                // A row needs at least two fields, and any fields after the second are ignored.
                // Quotes are not removed in this format, unlike the three-field one.
                if (items.Count() < 2) continue;
                var email = items[1].Trim();

                if (items.Count() > 1 && subscibers.CanAccept(email))
                {
                    subscibers.Add(new Subscriber()
                    {
                        Status = SubscriberStatus.FromImport,
                        SubscriptionId = _mailingListId,
                        SubscribeDate = DateTime.Now,
                        Name = items[0].Trim(),
                        Email = email
                    });
                }
            }
            tr.Close();
            return subscibers;
        }
        private SubscriberList ProcessOneEmailPerRow(Stream fileStream)
        {
            var subscibers = new SubscriberList();

            string line = null;
            var encoding = GetFileEncoding(fileStream);
           
            TextReader tr = new StreamReader(fileStream, encoding);
            
            while ((line = tr.ReadLine()) != null)
            {
                var trimedLine = line.Trim();
                if (!string.IsNullOrWhiteSpace(line) && subscibers.CanAccept(trimedLine))
                {

                    subscibers.Add(new Subscriber()
                    {
                        Status = SubscriberStatus.FromImport,
                        SubscriptionId = _mailingListId,
                        SubscribeDate = DateTime.Now,
                        Name = Common.UpperCaseFirstCharInEachWord(trimedLine.Substring(0, trimedLine.IndexOf("@")).Replace(".", " ")),
                        Email = trimedLine
                    });
                }

                
            }
            tr.Close();
            return subscibers;
        }
        private SubscriberList ProcessSeparatedBySign(Stream fileStream, char sign)
        {
            var subscibers = new SubscriberList();
            TextReader tr = new StreamReader(fileStream, GetFileEncoding(fileStream));
            
            var all = tr.ReadToEnd().Split(new[] { sign }, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (string s in all)
            {
                var trimedEmail = s.Trim();

                if (subscibers.CanAccept(trimedEmail))
                {
                    subscibers.Add(new Subscriber()
                    {
                        Status = SubscriberStatus.FromImport,
                        SubscriptionId = _mailingListId,
                        SubscribeDate = DateTime.Now,
                        Name = Common.UpperCaseFirstCharInEachWord(trimedEmail.Substring(0, trimedEmail.IndexOf("@")).Replace(".", " ")),
                        Email = trimedEmail
                    });
                }
                
               
            }
            tr.Close();
            return subscibers;
        }
        /// <summary>
        /// The encoding comes from the GetTextEncoding extension on the stream, and each parser
        /// calls this before creating its StreamReader.
        /// </summary>
        public static Encoding GetFileEncoding(Stream srcFile)
        {
            return srcFile.GetTextEncoding();
        }
    }
}
