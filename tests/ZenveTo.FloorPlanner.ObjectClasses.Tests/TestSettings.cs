using Xunit;

// Mono's DbProviderFactories.GetFactory fails now and then when test classes create their factories at once;
// the floor-plan statics (clipboard, GrahamPoint flags) are shared too.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
