using Xunit;

// LogBook, Services and the test databases are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
