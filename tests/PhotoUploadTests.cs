using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The profile photo upload (UIController.uploadPhotoToServer, then UploadPhoto).
public class PhotoUploadTests : FreshStartTest
{
	[Fact]
	public void PickedPhotoIsPostedUnderTheNextPictureNameAndBecomesTheProfilePicture()
	{
		var ui = GameWorld.UI();
		UserWrapper.SyncId = "u42";
		Game.LoadGameData();
		Game.ProfilePic = 3;
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "picked.jpg"), Encoding.ASCII.GetBytes("JPEGDATA"));
		using var listener = new HttpListener();
		listener.Prefixes.Add(Constants.GAME_SERVER_UPLOAD);
		listener.Start();
		string body = null;
		var served = Task.Run(() =>
		{
			var ctx = listener.GetContext();
			body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			ctx.Response.Close();
		});
		try
		{
			ui.uploadPhotoToServer("picked.jpg");
			GameWorld.RunUntil("the photo's upload served and done", () => !Game.uploadPhotoInProgress && served.IsCompleted);

			Assert.Contains("JPEGDATA", body);
			Assert.Contains("u42_4.jpg", body);
			Assert.Contains("u42_3.jpg", body);
			Assert.Equal(4, Game.ProfilePic);
			Assert.Equal("picked.jpg", Game.LocalProfilePicPath);
			Assert.False(Game.UploadPhoto);
		}
		finally { UserWrapper.SyncId = ""; Game.ProfilePic = 0; Game.LocalProfilePicPath = ""; }
	}

	[Fact]
	public void MissingPhotoClearsTheUploadFlagsSoALaterUploadCanStart()
	{
		var ui = GameWorld.UI();
		UserWrapper.SyncId = "u42";
		try
		{
			ui.uploadPhotoToServer("gone.jpg");
			FrameLoop.Run(2);

			Assert.False(Game.uploadPhotoInProgress);
			Assert.False(Game.UploadPhoto);
		}
		finally { UserWrapper.SyncId = ""; }
	}
}
