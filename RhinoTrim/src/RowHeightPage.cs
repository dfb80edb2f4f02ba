/*
 * Builds a settings page holding one integer stepper bound through the data context to the shared
 * settings object's MainPanelRowHeight. Stepper arrow presses go to a handler that edits that
 * property directly within fixed limits.
 */
using Eto.Forms;

class RowHeightPage : ScrollableSection
{
	RenderSettings settings;
	NumericMaskedTextStepper<int> numericMaskedTextStepper;

	internal RowHeightPage(RenderSettings settings)
		: base(StringTable.GetString(61329), null)
	{
		this.settings = settings;
		// The stepper's BindDataContext binding resolves against this data context.
		DataContext = settings;

		numericMaskedTextStepper = new NumericMaskedTextStepper<int>()
		{
			AllowDecimal = false,
			AllowSign = false,
			Height = 24,
			Width = 50
		};
		numericMaskedTextStepper.ValueBinding.BindDataContext<RenderSettings>(c => c.MainPanelRowHeight);
		numericMaskedTextStepper.Step += NumericMaskedTextStepper_Step;


		var groupBox = new GroupBox
		{
			Text = StringTable.GetString(61346),
			Padding = 2,
			Content = new TableLayout
			{
				Spacing = new Eto.Drawing.Size(2, 2),
				Rows =
				{
						   new TableRow(StringTable.GetString(61365),numericMaskedTextStepper),
				}
			},
		};

		var tableLayout = new TableLayout();
		tableLayout.Padding = 10;
		tableLayout.Spacing = new Eto.Drawing.Size(5, 5);
		tableLayout.Rows.Add(TableLayout.AutoSized(groupBox));

		Content = tableLayout;

	}

	void NumericMaskedTextStepper_Step(object sender, StepperEventArgs e)
	{
		switch (e.Direction)
		{
			case StepperDirection.Up:
				// Up stops at 35 and Down at 12, so the arrows keep the value within 12 to 35; at
				// 35, an Up press leaves it unchanged.
				if (settings.MainPanelRowHeight < 35)
				{
					settings.MainPanelRowHeight++;
				}

				break;
			case StepperDirection.Down:
				if (settings.MainPanelRowHeight > 12)
				{
					settings.MainPanelRowHeight--;
				}
				break;
		}
	}
}
