using Xunit;

// The headless Eto platform and the Rhino stand-in keep process-wide state (one Application,
// the active document, the command line), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
