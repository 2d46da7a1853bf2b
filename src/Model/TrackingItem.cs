/*
 * Exposes the core tracking item model under this namespace, unchanged.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Model
{
	public class TrackingItem : NewsletterStudio.Core.Model.TrackingItem
    {
	}
}
