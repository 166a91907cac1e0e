// Stand-in for Unity Test Tools' TestResultState: the outcome of a test.
namespace UnityTest
{
    public enum TestResultState
    {
        Inconclusive, NotRunnable, Skipped, Ignored, Success, Failure, Error, Cancelled
    }
}
