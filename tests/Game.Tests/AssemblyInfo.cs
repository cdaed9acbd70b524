// The engine stand-in's state (objects, frame clock, input) is static: tests must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
