using Xunit;

// The tests point the program's settings (environment settings such as NYX_ACTIVATION_SERVER,
// EVLATIA_CLOUD and AUTOPAY_SERVER, and the program-wide portfolio settings and demo limits) at their
// own stand-ins, which are process-wide, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
