/*
 * Declares a review request with a test-mode flag and a store-page opener.
 */
namespace Antenas.Forms.Interfaces;

public interface INativeReviewService
{
    Task RequestReview(bool testMode);

    Task OpenStoreReviewPage();
}
