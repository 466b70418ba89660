/*
 * Checks the label counter of IncrementableField. NextLabel and PreviousLabel step only the number
 * at the end of Text. InitLabelInc and UninitLabelInc add and strip a "-1" suffix. AutoClear and
 * bAutoIncrement switch each other off, and stepping past int.MaxValue throws instead of wrapping.
 */
using Cybevel.Field;

namespace Program.Tests;

/// <summary>
/// The label counter of 003: stepping a serial number forward and back, and the "-1" start.
/// </summary>
public class IncrementableFieldTests
{
    [Fact]
    public void NextAndPreviousLabelStepTheTrailingNumberAndKeepItsPadding()
    {
        IncrementableField field = new IncrementableField { bAutoIncrement = true, Text = "A-007" };

        Assert.Equal("A-008", field.NextLabel());
        // PreviousLabel gives "A-007" rather than "A-006", so NextLabel must have written "A-008"
        // back into Text.
        Assert.Equal("A-007", field.PreviousLabel());

        field.Text = "A-99";
        // The width follows the number: 99 + 1 = 100 gains a digit, while 007 + 1 keeps its
        // leading zeros as 008.
        Assert.Equal("A-100", field.NextLabel());

        field.Text = "A1-07";
        // Only the trailing 07 is stepped; the digit inside A1 is left alone.
        Assert.Equal("A1-08", field.NextLabel());

        // Stepping back stops at zero.
        field.Text = "A-000";
        Assert.Equal("A-000", field.PreviousLabel());
    }

    [Fact]
    public void InitAndUninitAddAndRemoveTheStartingCount()
    {
        IncrementableField field = new IncrementableField { bAutoIncrement = true, Text = "Box" };

        // A label with no trailing count gets "-1", and a second call sees that count and leaves
        // the label as it is.
        Assert.Equal("Box-1", field.InitLabelInc());
        Assert.Equal("Box-1", field.InitLabelInc());
        Assert.Equal("Box-0", field.PreviousLabel());
        Assert.Equal("Box", field.UninitLabelInc());

        // With Text set straight to "Box-1", UninitLabelInc returns it unchanged, unlike the
        // "Box-0" case above.
        field.Text = "Box-1";
        Assert.Equal("Box-1", field.UninitLabelInc());
    }

    [Fact]
    public void AutoClearAndAutoIncrementExcludeEachOtherAndAutoClearEmptiesTheLabel()
    {
        IncrementableField field = new IncrementableField { bAutoIncrement = true, Text = "A-1" };

        field.AutoClear = true;

        Assert.False(field.bAutoIncrement);
        // With AutoClear on, NextLabel returns an empty string instead of "A-2".
        Assert.Equal(string.Empty, field.NextLabel());

        field.bAutoIncrement = true;
        Assert.False(field.AutoClear);
    }

    [Fact]
    public void NextLabelOverflowThrowsInsteadOfWrapping()
    {
        // Adding one to int.MaxValue overflows, and the test expects OverflowException rather than
        // a wrapped or negative label.
        IncrementableField field = new IncrementableField { bAutoIncrement = true, Text = "A-" + int.MaxValue };

        Assert.Throws<OverflowException>(() => field.NextLabel());
    }
}
