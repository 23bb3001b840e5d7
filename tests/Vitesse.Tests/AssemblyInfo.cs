// The tests share the program's singletons (lists, preferences, connection): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
