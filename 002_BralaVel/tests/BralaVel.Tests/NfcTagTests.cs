/*
 * Drives the NFC tag-writing flow. A blank tag touched on the scanner leads, through the tag-type
 * prompt and a list pick, to an armed write, and the next touch writes the chosen item's GUID.
 * Written reads that text back from the device log so it can be compared or touched again as a
 * badge.
 */
using System;
using System.Linq;
using AndroidHost;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using Xunit;

namespace BralaVel.Tests
{
	[Collection("phone")]
	public class NfcTagTests
	{
		/// <summary>
		/// From the scanner a blank tag opens the New Tag prompt; Yes, the kind's button and a row arm the write.
		/// </summary>
		static void ArmWrite(string button, string list, int position)
		{
			Phone.LogIn();
			Phone.Do(() => Device.TouchNfc(null));
			Assert.Contains("New Tag", Device.Screen());
			Phone.Do(() => Device.Click("buttonOk"));
			Assert.Equal("PromptTagType", Phone.Top);
			Phone.Do(() => Device.Click(button));
			Phone.Do(() => Device.Item(list, position));
		}

		/// <summary>
		/// The text of the record the device printed the tag holding after the write.
		/// </summary>
		static string Written()
		{
			// Takes the last matching line, so an earlier write in the same launch cannot be
			// picked up. Last throws if no such line was printed. The text between the first pair
			// of double quotes is returned.
			var line = Phone.Printed.Split('\n').Last(a => a.StartsWith("nfc: tag holds app/mtc"));
			return line.Split('"')[1];
		}

		[Fact]
		public void BadgeWrittenOnABlankTagClocksItsEmployeeIn()
		{
			ArmWrite("tagBadge", "listViewDropList", 1);
			Assert.Contains("Hold blank Nfc tag to the phone to permanently encode Ben's badge.", Device.Screen());
			Phone.Do(() => Device.TouchNfc(null));

			Assert.Contains("Tag successfully written.", Device.Screen());
			Assert.Contains("(read-only)", Phone.Printed);
			// A badge holds the employee's GUID as plain text, the same text that clocks that
			// employee in when scanned.
			Assert.Equal(Phone.Ben, Written());

			Phone.Do(Device.Back);
			ScannerHelpers.Set.SelectedHashTagId(new Guid(Phone.Rain));
			Phone.Do(() => Device.TouchNfc(Written()));
			Assert.Contains("Ben Carter clocked in", Device.Screen());
		}

		[Fact]
		public void BadgeOfAnEmployeeNoLongerFoundKeepsTheChoice()
		{
			Phone.LogIn();
			Phone.Do(() => Device.TouchNfc(null));
			Phone.Do(() => Device.Click("buttonOk"));
			Phone.Do(() => Device.Click("tagBadge"));
			// A GUID no employee has, so the chosen badge target cannot be found when the prompt
			// screen resumes.
			ScannerHelpers.Set.SelectedEmployeeId(Guid.NewGuid());
			Phone.Do(Device.Back);
			Assert.Equal("PromptTagType", Phone.Top);
			Assert.Contains("tagBadge", Device.Screen());
		}

		[Theory]
		[InlineData("tagProject", "ListView", 0, Phone.NorthBlockCard, DataTag.TagType.JobCard)]
		[InlineData("tagActivity", "listView", 1, "c0000000-0000-4000-8000-000000000002", DataTag.TagType.ActivityCode)]
		[InlineData("tagHashtag", "lstHashTags", 1, Phone.Rain, DataTag.TagType.HashTag)]
		public void ItemWrittenOnAnNdefTag(string button, string list, int position, string guid, DataTag.TagType type)
		{
			ArmWrite(button, list, position);
			// Unlike the blank tag in ArmWrite, this tag already holds text, and its success
			// message differs from the blank-tag path.
			Phone.Do(() => Device.TouchNfc("old text"));

			Phone.WaitFor(() => Device.Screen().Contains("Succesfully wrote tag."));
			Assert.Equal(guid, Written());
			Assert.Equal(type, new DataTag(Written(), null).type);
		}
	}
}
