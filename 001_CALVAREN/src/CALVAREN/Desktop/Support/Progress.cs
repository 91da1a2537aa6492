using System;

/// <summary>
/// A progress report: a text and a number. The callers read the same two values under several
/// names (Description/GetText/Message/CurrentProgress and Number/GetValue/Progress/TotalOperations).
/// </summary>
public class ProgressEventArgs : EventArgs
{
    public ProgressEventArgs(string description, int number)
    {
        this.Description = description;
        this.Number = number;
    }

    public string Description { get; }

    public int Number { get; }

    public string CurrentProgress => this.Description;

    public int TotalOperations => this.Number;

    public string GetText() => this.Description;

    public int GetValue() => this.Number;

    public string Message() => this.Description;

    public int Progress() => this.Number;
}

/// <summary>
/// Base of the classes that report progress (connection, context, readers, parsers, writers,
/// validators, loader). Every progress method raises <see cref="ProgressEvt"/>.
/// </summary>
public abstract class ValidatorBase
{
    public event EventHandler<ProgressEventArgs> ProgressEvt;

    protected void InvokeProgressMessageEvent(string message, int number)
    {
        this.ProgressEvt?.Invoke(this, new ProgressEventArgs(message, number));
    }

    protected void OnProgressChanged(string message, int number) => this.InvokeProgressMessageEvent(message, number);

    protected void OnProgressChange(string message, int number) => this.InvokeProgressMessageEvent(message, number);

    protected void ReportProgress(string message, int number) => this.InvokeProgressMessageEvent(message, number);

    protected void SetProgressBar(string message, int number) => this.InvokeProgressMessageEvent(message, number);

    /// <summary>
    /// Reports the share <paramref name="current"/> of <paramref name="total"/> within the range
    /// that starts at <paramref name="start"/> and spans <paramref name="span"/>.
    /// </summary>
    protected void ShowProgress(string message, int start, float span, int total, int current)
    {
        int number = total <= 0 ? start : start + (int)(span * current / total);
        this.InvokeProgressMessageEvent(message, number);
    }
}
