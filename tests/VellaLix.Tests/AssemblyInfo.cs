using Xunit;

// The service is one per process (NemoServiceFactory) and the tests share the cloud stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
