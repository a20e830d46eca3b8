// The engine, Game.Instance, Flipflop, Ads and Achievements are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]
