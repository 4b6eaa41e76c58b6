/*
 * Defines a booking form model and its FluentValidation rules: a non-empty name of at most 40
 * characters, a date of today or later, and a chosen room.
 */
using FluentValidation;

namespace RalvoVio.UI.Example;

public class Booking
{
    public string Name { get; set; } = "";
    public DateTime? Date { get; set; }
    public string? Room { get; set; }
}

public class BookingValidator : AbstractValidator<Booking>
{
    public BookingValidator()
    {
        RuleFor(b => b.Name).NotEmpty().MaximumLength(40);
        // GreaterThanOrEqualTo takes a value, so DateTime.Today is read once when the validator is
        // built and the lower bound stays fixed for that instance.
        RuleFor(b => b.Date).NotNull().GreaterThanOrEqualTo(DateTime.Today).WithMessage("'Date' must be today or later.");
        RuleFor(b => b.Room).NotEmpty();
    }
}
