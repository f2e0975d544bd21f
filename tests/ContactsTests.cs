/*
 * Writes a contacts file of "phone::name::favourite" records split by ";;" and checks the parse
 * and the search. Records without exactly three fields are dropped, so "Andy" never appears.
 * MakeDynamicContactList keeps names starting with "an" in any case.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContactsTests : FreshStartTest
{
	[Fact]
	public void ContactFileIsParsedAndSearchedByNamePrefix()
	{
		var contacts = GameWorld.Add<ContactManager>();
		contacts.filename = Path.Combine(Application.persistentDataPath, "contacts.txt");
		// The file the platform writes: phone::name::favourite, records split by ";;".
		File.WriteAllText(contacts.filename, "+100::Anna::1;;+200::bob::0;;broken;;+300::Andy::0::extra;;+400::ANDREW::0");

		contacts.Load();
		contacts.MakeDynamicContactList("an");
		FrameLoop.RunFrame();

		Assert.Equal(new[] { "ANDREW", "Anna", "bob" }, contacts.ContactList.ConvertAll(c => c.name).OrderBy(n => n));
		Assert.Equal(new[] { "ANDREW", "Anna" }, contacts.dynamicList.ConvertAll(c => c.name).OrderBy(n => n));
		Assert.Equal("1", contacts.ContactList.Find(c => c.name == "Anna").isFavourite);
	}
}
