using Xunit;

// The tests share the program's settings, its static log and the WinForms message loop.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
