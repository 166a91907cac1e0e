// Stand-in for Unity Test Tools' TestResultState: the outcome of a test.
namespace UnityTest
{
    public enum TestResultState { }
}
