// The engine stand-in is one static scene: tests that play it must not run at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
