using Xunit;

// The tests run one after another: playback is paced in real time, and Mono 6.8 can crash when
// two threads load the same assemblies at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
