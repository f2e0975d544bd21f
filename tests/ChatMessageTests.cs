/*
 * Round-trips a Message through its three codecs: the semicolon form, the JSON string and the
 * percent-separated minimal form. Only the minimal form's ChatId is checked on return. Further
 * cases show the percent decoder placing ids that themselves hold percent signs, returning null
 * for too few parts, and the semicolon decoder leaving Ts at zero when the timestamp can't be
 * read.
 */
using Library;
using System.Collections.Generic;
using Xunit;

public class ChatMessageTests : ServerValuesTest
{
	[Fact]
	public void MessageSurvivesEachCodec()
	{
		var sent = new Message("u1", "hello there", 1700000000L, "%a%b");

		var bySemicolon = Message.DecodeData(sent.EncodeData());
		var byJson = Message.DeserialiseMsgObject(sent.toJsonString());
		var byPercent = Message.decodeAndConstructMessage(sent.getMinimalMessage());

		foreach (var m in new[] { bySemicolon, byJson, byPercent })
		{
			Assert.Equal("u1", m.refId);
			Assert.Equal("hello there", m.msg);
			Assert.Equal(1700000000L, m.Ts);
		}
		Assert.Equal("%a%b", byPercent.ChatId);
	}

	[Fact]
	public void TextHoldingTheSeparatorsSurvivesTheSavedAndSentForms()
	{
		// Text holding both ";" and "%" checks that each separator-based form still recovers the
		// message intact.
		var sent = new Message("u1", "ok; 100% sure", 1700000000L, "u1_u2");

		var bySemicolon = Message.DecodeData(sent.EncodeData());
		var byPercent = Message.decodeAndConstructMessage(sent.getMinimalMessage());

		foreach (var m in new[] { bySemicolon, byPercent })
		{
			Assert.Equal("u1", m.refId);
			Assert.Equal("ok; 100% sure", m.msg);
			Assert.Equal(1700000000L, m.Ts);
		}
		Assert.Equal("u1_u2", byPercent.ChatId);
	}

	/// <summary>
	/// Split on "%", the first string gives eight parts and the second four. Both yield the text
	/// "hi" and ts 42, and the percent-led ids have their percents restored.
	/// </summary>
	[Theory]
	[InlineData("%a%b%hi%%x%y%42", "%x%y", "hi", "%a%b")]
	[InlineData("chat%hi%u9%42", "u9", "hi", "chat")]
	public void PercentCodecSplitsChatAndSenderIdsByPartCount(string encoded, string sender, string text, string chat)
	{
		var m = Message.decodeAndConstructMessage(encoded);

		Assert.Equal(sender, m.refId);
		Assert.Equal(text, m.msg);
		Assert.Equal(chat, m.ChatId);
		Assert.Equal(42L, m.Ts);
	}

	[Fact]
	public void PercentCodecGivesNullForTooFewParts()
	{
		Assert.Null(Message.decodeAndConstructMessage("a%b"));
	}

	[Fact]
	public void SemicolonCodecKeepsZeroForUnreadableTimestamp()
	{
		Assert.Equal(0L, Message.DecodeData("u;m;later").Ts);
	}
}
