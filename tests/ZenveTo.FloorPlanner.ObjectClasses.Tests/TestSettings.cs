using Xunit;

// Mono's DbProviderFactories.GetFactory fails now and then when test classes create their factories at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
