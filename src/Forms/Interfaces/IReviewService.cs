/*
 * Review and store-page actions, each run asynchronously and returned as a Task.
 */
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces;
public interface IReviewService
{
	Task AskForReview();
	Task OurOtherApps();
	Task OpenStoreReviewPage();
}
