// Replacement for the WaitForUpdate helper: awaiting it goes on at the next frame, from what was posted for the main thread.
using System.Runtime.CompilerServices;

public class WaitForUpdate {
    public YieldAwaitable.YieldAwaiter GetAwaiter() => Task.Yield().GetAwaiter();
}
