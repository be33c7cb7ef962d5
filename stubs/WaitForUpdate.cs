// Replacement for the WaitForUpdate helper: awaiting it goes on at the next frame.
using System.Runtime.CompilerServices;

public class WaitForUpdate {
    public YieldAwaitable.YieldAwaiter GetAwaiter() => Task.Yield().GetAwaiter();
}
