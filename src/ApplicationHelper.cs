using UnityEngine;
using System.IO;
using System.Collections.Generic;
using BRIREVAN.Extensions;

namespace BRIREVAN {
	//===========================================
	//	Class
	//===========================================

	public static class ApplicationHelper {

		//===========================================
		// 	Static Functions
		//===========================================

		/// <summary>
		/// Closes the player.  Implemented here so there's an upgrade path vs calling Application.Quit() directly.
		/// </summary>
		public static void Quit() {
			Application.Quit();
		}

		/// <summary>
		/// Returns whether the current platform is mobile.
		/// </summary>
		/// <returns><c>true</c>, if the platform is mobile <c>false</c> otherwise.</returns>
		public static bool IsMobile() {
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.tvOS;
		}

		/// <summary>
		/// Returns whether the current platform is desktop.
		/// </summary>
		/// <returns><c>true</c>, if the platform is desktop <c>false</c> otherwise.</returns>
		public static bool IsDesktop() {
			return Application.platform == RuntimePlatform.OSXEditor ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.WindowsEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.LinuxPlayer;

		}

		/// <summary>
		/// Path to the application
		/// </summary>
		public static string AppPath = Directory.GetParent( Application.dataPath ).ToString(); // .../UnityApp

		/// <summary>
		/// Path to the app's Assets/Resources folder
		/// </summary>
		public static string AppAssets = Path.Combine( AppPath, "Assets/Resources" ); // .../UnityApp/Assets/Resources

		public static string BrandingPath = System.IO.Path.Combine( AppPath, "Branding" ); // .../UnityApp/Branding

		/// <summary>
		/// Path to the Google Analytics offline request log
		/// </summary>
		public static string AnalyticsCacheFilename = System.IO.Path.Combine( Application.persistentDataPath, "GUA-offline-queue.dat" );

		/// <summary>
		/// Forces the unloading of unused assets and resources.
		/// </summary>
		public static void UnloadUnusedAssets() {
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// helper flags to get all platforms the ApplicationManager is running
		/// </summary>
		static public PlatformFlags PlatformFlags {
			get {
				PlatformFlags platformFlags = PlatformFlags.None;

				if ( IsDesktop() ) {
					platformFlags |= PlatformFlags.Standalone;
				}

				if ( Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ) {
					platformFlags |= PlatformFlags.StandaloneWin;
				}

				return platformFlags;
			}
		}


		/// <summary>
		/// Copies the file from one location to another.  Creates the destination path if it does not exists.
		/// </summary>
		/// <param name="from">Full file to copy from.</param>
		/// <param name="to">Full file to copy to.</param>
		static public void CopyFile( string from, string to ) {
			Log.Debug( $"ApplicationHelper.CopyFile(from: {from}, to: {to})" );
			string path = Path.GetDirectoryName( to );
			if ( !Directory.Exists( path ) ) {
				Directory.CreateDirectory( path );
			}

			File.Copy( from, to, true );
		}

		/// <summary>
		/// Copies the file from one location to another.  Creates the destination path
		/// if it does not exist.
		/// </summary>
		/// <param name="from">Source path to copy from.</param>
		/// <param name="to">Target path to copy to.</param>
		/// <param name="pattern">Pattern to filter on, such as "*.png".</param>
		static public void CopyFiles( string from, string to, string pattern ) {
			Log.Debug( $"ApplicationHelper.CopyFiles(from: {from}, to: {to}, pattern: {pattern})" );

			if ( !Directory.Exists( to ) ) {
				Directory.CreateDirectory( to );
			}

			string[] fileNames = Directory.GetFiles( from, pattern );
			foreach ( string fileName in fileNames ) {
				var destination = Path.Combine( to, Path.GetFileName( fileName ) );
				Log.Debug( $"ApplicationHelper.CopyFiles(from: {from}, to: {to}, pattern: {pattern}) destination {destination}" );
				File.Copy( fileName, destination, true );
			}
		}


		/// <summary>
		/// Copies the folder from one location to another.  Creates the destination path
		/// if it does not exist.
		/// </summary>
		/// <param name="sourceDirName">Source path to copy from.</param>
		/// <param name="destDirName">Destination path to copy to.</param>
		/// <param name="copySubDirs">True to include all subdirectories, false otherwise.</param>
		static public void CopyFolder( string sourceDirName, string destDirName, bool copySubDirs = false ) {
			// Get the subdirectories for the specified directory.
			DirectoryInfo dir = new DirectoryInfo( sourceDirName );
			if ( !dir.Exists ) {
				throw new DirectoryNotFoundException( "Source directory does not exist or could not be found: " + sourceDirName );
			}

			DirectoryInfo[] dirs = dir.GetDirectories();

			// If the destination directory doesn't exist, create it.
			if ( !Directory.Exists( destDirName ) ) {
				Directory.CreateDirectory( destDirName );
			}

			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			foreach ( FileInfo file in files ) {
				string temppath = Path.Combine( destDirName, file.Name );
				file.CopyTo( temppath, false );
			}

			// If copying subdirectories, copy them and their contents to new location.
			if ( copySubDirs ) {
				foreach ( DirectoryInfo subdir in dirs ) {
					string temppath = Path.Combine( destDirName, subdir.Name );
					CopyFolder( subdir.FullName, temppath, copySubDirs );
				}
			}
		}

		/// <summary>
		/// Captures the Texture between the upper left and lower right corners (world space) of the game object's first mesh,
		/// plus an optional margin, if the game object has a mesh component.  Otherwise, just captures the texture defined by the game object
		/// origin.
		/// Be aware that setting a margin may be very expensive in memory, as <c>ReadPixels</c> will attempt to read the region outside of the camera's
		/// viewport, and fail when they do.
		/// </summary>
		/// <returns>The <see cref="UnityEngine.Texture2D"/>.</returns>
		/// <param name="go">GameObject to find the bounds of.</param>
		/// <param name="margin">Optional margin to surround the Texture with.  This can be considered anti-cropping.</param>
		static public Texture2D CaptureTexture( GameObject go, int margin = 0 ) {
			Log.Debug( $"ApplicationManager.CaptureTexture(go: {go})" );

			if ( go.transform.GetType() == typeof( RectTransform ) ) {
				RectTransform rectTransform = (RectTransform)go.transform;
				return CaptureTexture( rectTransform, margin );
			}
			else {
				var corners = new Vector3[4];
				go.transform.GetScreenCorners( corners );
				foreach ( var c in corners ) {
					Log.Debug( $"ApplicationManager.CaptureTexture() corner[]={c}" );
				}
				var ll = corners[0];
				var ur = corners[2];
				ll.x -= margin;
				ll.y -= margin;
				ur.x += margin;
				ur.y += margin;
				var height = Mathf.Abs( Mathf.FloorToInt( ll.y - ur.y ) );
				var width = Mathf.Abs( Mathf.FloorToInt( ll.x - ur.x ) );
				var lowerLeftX = Mathf.FloorToInt( ll.x );
				var lowerLeftY = Mathf.FloorToInt( ll.y );
				var screenRect = new Rect( lowerLeftX, lowerLeftY, width, height );
				Log.Debug( $"ApplicationManager.CaptureTexture() rect {screenRect}" );
				var texture = new Texture2D( width, height, TextureFormat.RGB24, false );
				texture.ReadPixels( screenRect, 0, 0 );
				texture.Apply();
				return texture;
			}
		}

		/// <summary>
		/// Captures the texture using the given RectTransform. This method only knows about RectTransforms in order to keep
		/// the ApplicationHelper small and easy to understand.
		/// </summary>
		/// <param name="rectTransform">RectTransform to retrieve corners for. If the RectTransform exists, the height/width is used to
		/// compute the capture bounds.</param>
		/// <param name="margin">This is a margin to extend the bounds, as well as create them if the rectTransform is null.</param>
		static public Texture2D CaptureTexture( RectTransform rectTransform = null, int margin = 0 ) {
			Log.Debug( $"ApplicationManager.CaptureTexture(rectTransform: {rectTransform}, margin: {margin}), RT.rect={( rectTransform != null ? (object)rectTransform.rect : null )}, RT.localScale={( rectTransform != null ? (object)rectTransform.localScale : null )}, Screen.width={Screen.width}, Screen.height={Screen.height}" );

			Rect screenRect;
			var width = Screen.width;
			var height = Screen.height;
			var lowerLeftX = 0;
			var lowerLeftY = 0;

			if ( rectTransform != null ) {
				Vector3[] corners = new Vector3[4];
				rectTransform.GetWorldCorners( corners );
				foreach ( var c in corners ) {
					Log.Debug( $"ApplicationManager.CaptureTexture() corner[]={c}" );
				}

				var ll = corners[0];
				var ur = corners[2];
				height = (int)Mathf.Abs( ll.y - ur.y );
				width = (int)Mathf.Abs( ll.x - ur.x );
				Log.Debug( $"ApplicationManager.CaptureTexture() ll={ll}, ur={ur}, height={height}, width={width}" );
				lowerLeftX = (int)ll.x;
				lowerLeftY = (int)ll.y;
			}

			width += margin * 2;
			height += margin * 2;
			lowerLeftX -= margin;
			lowerLeftY -= margin;
			screenRect = new Rect( lowerLeftX, lowerLeftY, width, height );
			Log.Debug( $"ApplicationManager.CaptureTexture() rect {screenRect}" );

			var texture = new Texture2D( (int)screenRect.width, (int)screenRect.height, TextureFormat.RGB24, false );
			texture.ReadPixels( screenRect, 0, 0 );
			texture.Apply();
			return texture;
		}
	}
}
