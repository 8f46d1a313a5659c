// AppLog, the configuration and the service are process-wide singletons: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
