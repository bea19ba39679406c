using Xunit;

// The app keeps its state in statics (the service locator, the phone stand-in), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
