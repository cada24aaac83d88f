/*
 * Exercises static utilities through xUnit facts: Locale lookup and locale switching, CSV parsing
 * with CSVReadAction, and NotificationCenter observers. Locale and NotificationCenter keep state
 * between tests, so the facts that subscribe or switch locale undo that in cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Xunit;

public class UtilitiesTests
{
	[Fact]
	public void LocaleFormatsArgsAndFallsBackToKey()
	{
		// 1500 with the true flag is expected to format as "1.5K" and fill the message's argument.
		Assert.Equal("You need 1.5K more gold.", Locale.GetString("NEED_MORE_GOLD", CommonUtils.FormatNumber(1500, true)));
		Assert.Equal("Ranks 4-10", Locale.GetString("RANKS_TEXT", 4, 10));
		// An unknown key is expected to come back unchanged.
		Assert.Equal("NOT_A_LOCALE_KEY", Locale.GetString("NOT_A_LOCALE_KEY"));
		Assert.False(Locale.StringExists("NOT_A_LOCALE_KEY"));
	}

	[Fact]
	public void SetNextLocaleSwitchesLabelLanguage()
	{
		string label = Locale.GetString("NOTIFICATIONS");
		// The observer reloads the label, so the Spanish label assertion only passes if
		// SetNextLocale posts localeChanged.
		Action<Notification> refresh = note => label = Locale.GetString("NOTIFICATIONS");
		NotificationCenter.AddObserver(refresh, "localeChanged");
		try
		{
			Assert.Equal("en_US", Locale.GetCurrentLocale());
			Assert.Equal("Notifications", label);

			Locale.SetNextLocale();

			Assert.Equal("es_ES", Locale.GetCurrentLocale());
			Assert.Equal("Notificaciones", label);
			// No Spanish cell: the English text is used.
			Assert.Equal("Double kill!", Locale.GetString("DOUBLE_KILL"));
		}
		finally
		{
			NotificationCenter.RemoveObserver(refresh, "localeChanged");
			// Cycling back to en_US keeps later facts starting in English.
			while (Locale.GetCurrentLocale() != "en_US")
			{
				Locale.SetNextLocale();
			}
		}
	}

	[Fact]
	public void CsvReaderHandlesQuotedFields()
	{
		// The text has a header row, a blank line that must be skipped, a quoted field holding a
		// comma and doubled quotes, and a one-field row.
		string text = "name,amount,note\r\n\r\n\"Smith, John\",3,\"say \"\"hi\"\"\"\r\nshort\r\n";
		List<CSVData> rows = new CSVReadAction(Encoding.UTF8.GetBytes(text)).data;

		Assert.Equal(2, rows.Count);
		Assert.Equal("Smith, John", rows[0]["name"]);
		Assert.Equal(3, rows[0].IntValue("amount"));
		Assert.Equal("say \"hi\"", rows[0]["note"]);
		Assert.Equal("short", rows[1]["name"]);
		// A row shorter than the header is expected to omit the missing columns.
		Assert.False(rows[1].ContainsKey("amount"));
	}

	[Fact]
	public void NotificationCenterAddsPostsAndRemoves()
	{
		List<string> calls = new List<string>();
		Action<Notification> second = note => calls.Add("second");
		Action<Notification> first = note =>
		{
			calls.Add("first " + note.sender + " " + note.data["value"]);
			// Removing during a post: the removed observer is not called any more.
			NotificationCenter.RemoveObserver(second, "utilitiesTest");
		};
		NotificationCenter.AddObserver(first, "utilitiesTest");
		NotificationCenter.AddObserver(second, "utilitiesTest");

		Hashtable data = new Hashtable();
		data["value"] = 7;
		NotificationCenter.PostNotification("utilitiesTest", "sender", data);
		// The note carries the sender and data given to PostNotification.
		Assert.Equal(new[] { "first sender 7" }, calls);

		NotificationCenter.RemoveObserver(first, "utilitiesTest");
		NotificationCenter.PostNotification("utilitiesTest");
		// No observer remains for the name, so the count stays at one.
		Assert.Single(calls);
	}
}
