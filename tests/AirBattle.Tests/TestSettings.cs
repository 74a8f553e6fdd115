using Xunit;

// The jobs' tests run the player and the game server as programs that count real time (the login's
// timeout, the frames): one at a time, so that they don't slow each other down on a small machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
