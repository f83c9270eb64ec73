// The plant and the message loop are static: run the tests one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
