/*
 * Resolves relative resource paths to full paths through the configuration's loading bundle, and
 * falls back to the relative path itself when nothing is found. For png, plist and fnt files it
 * tries an @1.5x variant first, then an @2x variant, and takes the first one that resolves.
 */
using Microsoft.Xna.Framework.Input.Touch;
using SharpDX;
using System.Runtime.Serialization.Json;
using Windows.Storage;

namespace cocos2d
{
	public class CCFileUtils : NSObject
	{
		public static string vanillaFullPathFromRelativePath (string relPath)
		{
			// A leading slash marks an absolute path, which is returned without any bundle lookup.
			if (relPath.Length > 0 && relPath[0] == '/')
				return relPath;
			
			var saveString = NSString.stringWithString (relPath);
			var r = NSMutableArray.arrayWithArray (saveString.pathComponents ());
			var fileName = r.lastObject() as string;
			r.removeLastObject();
			var directory = NSString.pathWithComponents(r);
			var fullPath = CCConfiguration.sharedConfiguration().LoadingBundle.pathForResource(fileName, null, directory);
			// Returning relPath unchanged on a miss is the signal that fullPathFromRelativePath
			// compares against.
			if(fullPath == null || !NSFileManager.defaultManager().fileExistsAtPath(fullPath))
				fullPath = relPath;
			return fullPath;
		}
		
		public static string fullPathFromRelativePath (string relPath)
		{
			if (relPath.pathExtension () == "png" || relPath.pathExtension () == "plist" || relPath.pathExtension () == "fnt")
			{
				var newPath = vanillaFullPathFromRelativePath (relPath.stringByDeletingPathExtension () + "@1.5x." + relPath.pathExtension ());
				if (newPath != relPath.stringByDeletingPathExtension () + "@1.5x." + relPath.pathExtension ())
					return newPath;

				newPath = vanillaFullPathFromRelativePath (relPath.stringByDeletingPathExtension () + "@2x." + relPath.pathExtension ());
				if (newPath != relPath.stringByDeletingPathExtension () + "@2x." + relPath.pathExtension ())
					return newPath;
			}
			
			return vanillaFullPathFromRelativePath (relPath);
		}
		
	}
}
