// The facade's stand-ins share one in-process store and one download folder: the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
