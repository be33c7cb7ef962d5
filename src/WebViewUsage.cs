/// <summary>
/// An enum with two values that tell web view uses apart.
/// </summary>
public enum WebViewUsage {
    LOGIN,
    REWARD
}
