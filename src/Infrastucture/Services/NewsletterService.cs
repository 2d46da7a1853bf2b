/*
 * Manages newsletter records through the newsletter repository: removal together with tracking
 * data, lists by status, saving from a view model and copying to a new draft. New and copied
 * newsletters start in Created status, not initialized, and are credited to the current Umbraco
 * user when no creator is set. Their sender details come from ConfigManager.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using umbraco.BusinessLogic;

#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class NewsletterService
    {

        private INewsletterRepository _newsletterRepository;

        public NewsletterService(INewsletterRepository newsletterRepository)
        {
            _newsletterRepository = newsletterRepository;
        }

        
        public bool RemoveById(int newsletterId)
        {
            // The two tracking repositories come from the global factory rather than from the
            // constructor.
            IEmailTrackingItemRepository emailTrackingItemRepository = GlobalFactory.Current.EmailTrackingItemRepository;
            ITrackingItemRepository trackingItemRepository = GlobalFactory.Current.TrackingItemRepository;

            // Email tracking and tracking rows for the newsletter are removed before the
            // newsletter itself. The method returns true whenever none of the calls throws.
            emailTrackingItemRepository.RemoveByNewsletterId(newsletterId);
            trackingItemRepository.RemoveByNewsletterId(newsletterId);
            _newsletterRepository.Remove(newsletterId);
            return true;

        }

        public IList<Newsletter> GetDraft()
        {
            // Drafts here include waiting, failed, in-progress and initializing newsletters,
            // newest created first. In-progress ones also appear in GetInProgress.
            return _newsletterRepository.GetByStatus(NewsletterStatus.WaitingToSend, NewsletterStatus.SendingError,
                                   NewsletterStatus.InProgress, NewsletterStatus.Initializing).OrderByDescending(x => x.CreatedDate).ToList();
        }
        public IList<Newsletter> GetSent()
        {
            return _newsletterRepository.GetSent();
        }

        public IList<Newsletter> GetArchived()
        {
            return _newsletterRepository.GetArchived();
        }

        public IList<Newsletter> GetInProgress()
        {
            return _newsletterRepository.GetByStatus(NewsletterStatus.InProgress);
        }

        public bool Save(NewsletterViewModel vm)
        {
            Newsletter nl = new Newsletter();
            // A new newsletter starts empty with Created status, not initialised, and with the
            // configured default sender. Existing ones are reloaded and updated from the view
            // model.
            if (vm.IsNew())
            {
                nl.Name = vm.Name;
                nl.CreatedDate = DateTime.Now;
                nl.MessageBody = "";
                nl.EmailSubject = "";
                nl.Status = NewsletterStatus.Created;
                nl.Initialized = false;
                nl.SenderName =ConfigManager.NewsletterStudio.SenderDefaultName;
                nl.EmailFrom = ConfigManager.NewsletterStudio.SenderDefaultEmail;

                // CreatedByUserId is checked on a freshly constructed object, so the current user
                // is set whenever the constructor leaves it null.
                if (nl.CreatedByUserId == null)
                    nl.CreatedByUserId = User.GetCurrent().Id;
            }
            else
            {
                nl = _newsletterRepository.GetById(vm.Id);
                nl.FillFromViewModel(vm);
            }

            var res = _newsletterRepository.Save(nl);

            // Copying nl.Id back lets the caller see the id the repository left on the entity,
            // including for a new newsletter.
            vm.Id = nl.Id;

            // Success means the repository returned a positive value.
            return res > 0;
        }

        public Newsletter CopyToNew(int newsletterId, string name)
        {
            Newsletter oldNl = _newsletterRepository.GetById(newsletterId);

            Newsletter newNl = new Newsletter();

            newNl.Name = name;
            // Only the body, subject and skin come from the source newsletter; the name is the one
            // passed in.
            newNl.MessageBody = oldNl.MessageBody;
            newNl.EmailSubject = oldNl.EmailSubject;

            newNl.SkinAlias = oldNl.SkinAlias;
            // When SenderDefaultsForced is set, the configured sender replaces the source
            // newsletter's sender.
            newNl.EmailFrom = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultEmail : oldNl.EmailFrom;
            newNl.SenderName = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultName : oldNl.SenderName;

            newNl.Status = NewsletterStatus.Created;
            newNl.Initialized = false;
            if (newNl.CreatedByUserId == null)
                newNl.CreatedByUserId = User.GetCurrent().Id;
            
            // The newsletter returned is the same entity that was passed to Save.
            _newsletterRepository.Save(newNl);
            
            return newNl;
        }

    }
}
