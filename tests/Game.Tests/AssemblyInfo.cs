using Xunit;

// The game's static state (ConstantData, singletons, the stand-in's world) is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
