/*
 * Tests the library's Form<T> and its FluentValidation link against a small Person model that has
 * a nested Address and a list of Items. PersonValidator chains AddressValidator onto Address and
 * child rules onto each item. Every message string the tests look for comes from these two
 * validators. The constructor registers PersonValidator in the test services before any test
 * renders. Each test drives submits, field changes or EditContext swaps, then reads the messages
 * from the markup or straight from the edit context.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Components.Input;
using RalvoVio.UI.Enums;
using ValidationMessage = RalvoVio.UI.Components.Form.ValidationMessage<string?>;

namespace RalvoVio.UI.Tests;

public class FormTests : LibraryTestContext
{
    /// <summary>
    /// Address starts as an empty object and Items starts with one Item, so the nested paths
    /// Address.Street and Items[0].Name can be bound and validated with no setup.
    /// </summary>
    public class Person
    {
        public string? Name { get; set; }
        public Address Address { get; set; } = new();
        public List<Item> Items { get; set; } = new() { new Item() };
    }

    public class Address { public string? Street { get; set; } }

    public class Item { public string? Name { get; set; } }

    public class AddressValidator : AbstractValidator<Address>
    {
        public AddressValidator()
        {
            // The test relies on a null street giving only "Street required", "ab" giving only
            // "Street too short", and "abc" passing both rules.
            RuleFor(a => a.Street).NotEmpty().WithMessage("Street required")
                .MinimumLength(3).WithMessage("Street too short");
        }
    }

    public class PersonValidator : AbstractValidator<Person>
    {
        public PersonValidator()
        {
            RuleFor(p => p.Name).NotEmpty().WithMessage("Name required");
            // SetValidator runs AddressValidator on the nested object, so its errors are reported
            // under the full path Address.Street rather than Street.
            RuleFor(p => p.Address).SetValidator(new AddressValidator());
            // Each item is validated by inline child rules, so an error is named by its index, for
            // example Items[0].Name.
            RuleForEach(p => p.Items).ChildRules(i => i.RuleFor(x => x.Name).NotEmpty().WithMessage("Item name required"));
        }
    }

    public FormTests()
    {
        // Scoped registration lets every test resolve IValidator<Person> from the same services
        // the rendered components use.
        Services.AddScoped<IValidator<Person>, PersonValidator>();
    }

    /// <summary>An InputText bound to the field, with id, followed by its ValidationMessage if asked.</summary>
    private static RenderFragment Field(string id, Expression<Func<string?>> field, Action<string?> set, bool message = true) => b =>
    {
        b.OpenComponent<InputText>(0);
        b.AddAttribute(1, "id", id);
        // The current value is read by compiling and invoking the expression on each render, so
        // the box shows whatever the model holds at that moment.
        b.AddAttribute(2, "Value", field.Compile()());
        // A plain object is the receiver, so invoking the callback runs the setter without asking
        // any component to handle the event.
        b.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string?>(new object(), set));
        // ValueExpression gives InputText the field identifier that validation messages are filed
        // under.
        b.AddAttribute(4, "ValueExpression", field);
        b.CloseComponent();
        // Callers pass false when a wrapper such as FormField draws the message itself; otherwise
        // two messages would render.
        if (!message) return;
        b.OpenComponent<ValidationMessage>(5);
        b.AddAttribute(6, "For", field);
        // The class is the id plus "-msg", so "street" yields "street-msg", the selector the tests
        // read.
        b.AddAttribute(7, "Class", id + "-msg");
        b.CloseComponent();
    };

    [Fact]
    public async Task Form_SubmitsEmptyToInvalidAndFilledToValid_DisablingTheButtonWhileValidSubmitRuns()
    {
        var person = new Person();
        int valid = 0, invalid = 0, cancelled = 0;
        var running = new TaskCompletionSource();
        // OnValidSubmit waits on running.Task, which keeps the submit in progress until the test
        // releases it.
        var cut = Render<Form<Person>>(p => p
            .Add(x => x.Model, person)
            .Add(x => x.ShowValidationSummary, true)
            .Add(x => x.ShowCancelButton, true)
            .Add(x => x.FieldSpacing, Spacing.XXL)
            .Add(x => x.OnInvalidSubmit, _ => invalid++)
            .Add(x => x.OnValidSubmit, async _ => { valid++; await running.Task; })
            .Add(x => x.OnCancel, () => cancelled++));

        // Spacing.XXL is expected to render as the gap-10 class on the form.
        Assert.Contains("gap-10", cut.Find("form").ClassName);
        // The summary box, found by border-error-200, must be absent before any submit.
        Assert.Empty(cut.FindAll(".border-error-200"));

        // The empty person fails the Name rule, so only OnInvalidSubmit runs: valid 0, invalid 1.
        await cut.Find("form").SubmitAsync();
        Assert.Equal((0, 1), (valid, invalid));
        Assert.Contains("Name required", cut.Find(".border-error-200").TextContent);

        // Filling all three validated fields makes PersonValidator pass on the next submit.
        person.Name = "Ann";
        person.Address.Street = "Main";
        person.Items[0].Name = "Pen";
        // The submit runs on the renderer's dispatcher and is not awaited yet, because the valid
        // handler is blocked on running.
        var submit = cut.InvokeAsync(() => cut.Instance.SubmitAsync());
        // While the handler waits, the submit button must carry the disabled attribute.
        cut.WaitForAssertion(() => Assert.True(cut.Find("button[type=submit]").HasAttribute("disabled")), TimeSpan.FromSeconds(5));
        Assert.Empty(cut.FindAll(".border-error-200"));
        // Releasing the task lets the handler finish so the awaited submit can complete.
        running.SetResult();
        await submit;
        Assert.Equal((1, 1), (valid, invalid));
        // After the handler finishes, the button must lose its disabled attribute.
        cut.WaitForAssertion(() => Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled")), TimeSpan.FromSeconds(5));

        // The type=button element is the cancel button turned on by ShowCancelButton.
        cut.Find("button[type=button]").Click();
        Assert.Equal(1, cancelled);
    }

    [Fact]
    public void FluentValidationAdapter_LiveValidatesNestedAndListItemFieldsByTheirFullPath()
    {
        var person = new Person();
        var cut = Render<Form<Person>>(p => p
            .Add(x => x.Model, person)
            .Add(x => x.ChildContent, b =>
            {
                b.AddContent(0, Field("name", () => person.Name, v => person.Name = v));
                b.AddContent(1, Field("street", () => person.Address.Street, v => person.Address.Street = v));
                b.AddContent(2, Field("item", () => person.Items[0].Name, v => person.Items[0].Name = v));
            }));
        // The first submit validates the whole model, so Name, Street and the item name all get
        // messages.
        cut.Find("form").Submit();
        Assert.Contains("Street required", cut.Find(".street-msg").TextContent);

        // Changing one field revalidates it by its full path: "ab" swaps the required message for
        // the length message.
        cut.Find("#street").Change("ab");
        Assert.Contains("Street too short", cut.Find(".street-msg").TextContent);
        Assert.DoesNotContain("Street required", cut.Find(".street-msg").TextContent);
        cut.Find("#street").Change("abc");
        Assert.DoesNotContain("Street", cut.Find(".street-msg").TextContent);

        // The list item is matched by its indexed path, so valid text clears its message and empty
        // text brings it back.
        cut.Find("#item").Change("Pen");
        Assert.DoesNotContain("Item name", cut.Find(".item-msg").TextContent);
        cut.Find("#item").Change("");
        Assert.Contains("Item name required", cut.Find(".item-msg").TextContent);

        // Editing other fields leaves the root Name message exactly once.
        Assert.Single(cut.Instance.CurrentEditContext!.GetValidationMessages(() => person.Name));
        // Only after Name itself changes is its message gone.
        cut.Find("#name").Change("Ann");
        Assert.Empty(cut.Instance.CurrentEditContext!.GetValidationMessages(() => person.Name));
    }

    [Fact]
    public void FluentValidationAdapter_ValidatesIntoANewlyCascadedEditContext()
    {
        // Each context wraps its own empty Person, so both would fail the Name rule if validated
        // by the adapter.
        var (first, second) = (new EditContext(new Person()), new EditContext(new Person()));
        RenderFragment adapter = b => { b.OpenComponent<FluentValidationAdapter<Person>>(0); b.CloseComponent(); };
        var cut = Render<CascadingValue<EditContext>>(p => p.Add(x => x.Value, first).Add(x => x.ChildContent, adapter));
        // Re-rendering with a new cascaded value moves the adapter from first to second.
        cut.Render(p => p.Add(x => x.Value, second).Add(x => x.ChildContent, adapter));

        // second now fails validation with the Name message.
        Assert.False(second.Validate());
        Assert.Contains("Name required", second.GetValidationMessages());
        // first returns true although its Name is empty, which shows the adapter no longer
        // validates it.
        Assert.True(first.Validate());
    }

    [Fact]
    public async Task Input_RemovedFromTheForm_NoLongerFollowsItsValidation()
    {
        var person = new Person();
        RenderFragment input = b =>
        {
            b.OpenComponent<TextInput>(0);
            b.AddAttribute(1, "ValueExpression", (Expression<Func<string?>>)(() => person.Name));
            b.CloseComponent();
        };
        var cut = Render<Form<Person>>(p => p.Add(x => x.Model, person).Add(x => x.ChildContent, input));
        // The instance is kept so it can be inspected after it leaves the render tree.
        var removed = cut.FindComponent<TextInput>().Instance;
        // An empty fragment replaces the child content, which removes the input from the form.
        cut.Render(p => p.Add(x => x.ChildContent, (RenderFragment)(_ => { })));

        await cut.Find("form").SubmitAsync();
        // Validation still runs and files the Name message.
        Assert.Contains("Name required", cut.Instance.CurrentEditContext!.GetValidationMessages());
        // The removed input received no attributes from that failed submit.
        Assert.Null(removed.AdditionalAttributes);
    }

    [Fact]
    public void FormField_ShowsItsLabelAndTheMessageWithIconAfterAnInvalidSubmit()
    {
        var person = new Person();
        var cut = Render<Form<Person>>(p => p
            .Add(x => x.Model, person)
            .Add(x => x.ChildContent, b =>
            {
                b.OpenComponent<FormField<string?>>(0);
                b.AddAttribute(1, "Label", "Full name");
                b.AddAttribute(2, "InputId", "name");
                b.AddAttribute(3, "Required", true);
                b.AddAttribute(4, "For", (Expression<Func<string?>>)(() => person.Name));
                b.AddAttribute(5, "ShowValidationIcon", true);
                b.AddAttribute(6, "LabelFontWeight", (FontWeight?)FontWeight.Light);
                // The inner field draws no message of its own, so the only message comes from
                // FormField.
                b.AddAttribute(7, "ChildContent", Field("name", () => person.Name, v => person.Name = v, false));
                b.CloseComponent();
            }));

        var label = cut.Find("label[for=name]");
        Assert.Contains("Full name", label.TextContent);
        // The asterisk marks the field as Required.
        Assert.Contains("*", label.TextContent);
        // The chosen weight's class must appear on the label and the font-medium class must not.
        Assert.Contains("font-light", label.ClassName);
        Assert.DoesNotContain("font-medium", label.ClassName);

        cut.Find("form").Submit();
        // Last picks the deepest div whose trimmed text is exactly the message; wrappers that also
        // hold the label text do not match.
        var message = cut.FindAll("div").Last(d => d.TextContent.Trim() == "Name required");
        // With ShowValidationIcon set, the message div contains the ti-circle-x icon.
        Assert.NotNull(message.QuerySelector("i.ti-circle-x"));
    }

    [Fact]
    public async Task ValidationMessage_UpdatesOnNotifyValidationStateChangedAlone_DrawingTheIconTemplate()
    {
        var person = new Person();
        var context = new EditContext(person);
        // The store writes messages straight into the context, with no form or validator involved.
        var store = new ValidationMessageStore(context);
        var cut = Render<CascadingValue<EditContext>>(p => p
            .Add(x => x.Value, context)
            .Add(x => x.ChildContent, b =>
            {
                b.OpenComponent<ValidationMessage>(0);
                b.AddAttribute(1, "For", (Expression<Func<string?>>)(() => person.Name));
                b.AddAttribute(2, "ShowIcon", true);
                b.AddAttribute(3, "IconTemplate", (RenderFragment)(t => t.AddMarkupContent(0, "<b>!</b>")));
                b.CloseComponent();
            }));
        // Before any message exists, the icon template is not drawn.
        Assert.Empty(cut.FindAll("b"));

        store.Add(() => person.Name, "Too short");
        store.Add(() => person.Name, "Not allowed");
        // Only the state-changed notification is raised, with no field change, and it runs on the
        // dispatcher.
        await cut.InvokeAsync(context.NotifyValidationStateChanged);

        Assert.Contains("Too short", cut.Markup);
        Assert.Contains("Not allowed", cut.Markup);
        // The template is drawn once per message, giving two b elements for two messages.
        Assert.Equal(2, cut.FindAll("b").Count);
    }
}
