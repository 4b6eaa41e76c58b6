/*
 * Collects CSS class names through chained AddClass calls, each returning the same builder, and
 * joins them into one space-separated string. Null or blank values are skipped and the rest are
 * trimmed.
 */
namespace RalvoVio.UI.Builders;

public sealed class CssBuilder
{
    private readonly List<string> _classes = new();

    public CssBuilder() { }

    public CssBuilder(string initialClass)
    {
        AddClass(initialClass);
    }

    public CssBuilder AddClass(string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            _classes.Add(value.Trim());
        }

        return this;
    }

    public CssBuilder AddClass(string? value, bool when)
    {
        if (when)
        {
            AddClass(value);
        }
        return this;
    }

    public CssBuilder AddClass(string? value, Func<bool> when)
    {
        // The condition delegate runs once, when AddClass is called, not at Build.
        if (when())
        {
            AddClass(value);
        }

        return this;
    }

    public CssBuilder AddClass(Func<string?> valueFactory)
    {
        AddClass(valueFactory());

        return this;
    }

    public string Build()
    {
        // Distinct drops repeated names, so adding "a", " b " and "a" builds "a b".
        return string.Join(" ", _classes.Distinct());
    }

    public static implicit operator string(CssBuilder builder) =>
        builder.Build();

    public override string ToString() => Build();
}
