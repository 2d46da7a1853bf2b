/*
 * Exposes the core email tracking item under this namespace, unchanged.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Model
{
	public class EmailTrackingItem : NewsletterStudio.Core.Model.EmailTrackingItem
	{
	}
}
