/*
 * Resolves resource names to paths under the "Content\" prefix. Existence checks are answered from
 * the entries of Content\filelist.txt, which is loaded once, and never from the file system.
 * pathForResource picks the extensions to try and passes each to LocalizedFileExists, which tries
 * the culture-specific name, then the language-specific name, then the plain name. infoDictionary
 * loads and caches one of two plist files, or else a minimal dictionary holding only
 * CFBundleVersion; mainBundle returns one shared static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace cocos2d
{
    public class NSBundle : NSObject
    {
        public static NSBundle bundle = new NSBundle();
        /// <summary>
        /// Backslash-terminated prefix. FileExists strips it before looking a path up, so
        /// filelist.txt entries are relative to it and must use the same separators as the queried
        /// paths.
        /// </summary>
        private const string contentDirectory = "Content" + "\\";

        NSMutableDictionary info = null;
        /// <summary>
        /// Null until ReadFileList runs; after that it is a set of relative paths, and its bool
        /// values are never read.
        /// </summary>
        private Dictionary<string, bool> fileList;

        // methods

        public static NSBundle mainBundle()
        {
            return bundle;
        }

        public string resourcePath()
        {
            return contentDirectory;
        }

        /// <summary>
        /// Example: name "hero.png" with a null type splits into type "png" and name "hero". That
        /// name lacks the prefix and the type is png, so it tries Content\hero with .png, .jpg,
        /// .jpeg, then .xnb, each through the three localized names, and returns the first one that
        /// is listed.
        /// </summary>
        public string pathForResource(string name, string type, string inDirectory = null)
        {
            string fileName = name;

            if (string.IsNullOrEmpty(type))
            {
                type = NSString.pathExtension(fileName);
                fileName = NSString.stringByDeletingPathExtension(fileName);
            }


            string _localizedFileName = fileName;

            if (inDirectory != null)
            {
                // Path.Combine joins with the platform separator, which has to match the
                // separators in filelist.txt for the lookup to succeed.
                fileName = Path.Combine(inDirectory, fileName);
            }

            // Check if we already specify the content directory
            if (!fileName.StartsWith(contentDirectory))
            {
                // A png request also accepts the other image extensions and XNB. When none of them
                // is listed it returns null without reaching the later branches.
                if (type == "png")
                {
                    var _testFileName = contentDirectory + fileName;

                    if (LocalizedFileExists(_testFileName, ".png", out _localizedFileName)) return _localizedFileName;
                    if (LocalizedFileExists(_testFileName, ".jpg", out _localizedFileName)) return _localizedFileName;
                    if (LocalizedFileExists(_testFileName, ".jpeg", out _localizedFileName)) return _localizedFileName;
                    if (LocalizedFileExists(_testFileName, ".xnb", out _localizedFileName)) return _localizedFileName;

                    // None of the PNG, JPG, JPEG and XNB exists (for example we might query for manifest.plist)
                    return null;
                }
                else if (string.IsNullOrEmpty(type))
                {
                    // Only the fileName is specified, so we need to search
                    fileName = contentDirectory + fileName;
                    // Here the name has no extension, so the split in LocalizedFileExists leaves
                    // an empty extension and the localized names end in the culture or language
                    // code.
                    if (LocalizedFileExists(fileName, out _localizedFileName)) return _localizedFileName;
                }
                else
                {
                    if (LocalizedFileExists(contentDirectory + fileName, "." + type, out _localizedFileName)) return _localizedFileName;
                }
            }
            else
            {
                // A path that already carries the prefix is checked as given, with the type
                // appended when one is known.
                if (LocalizedFileExists(fileName, type != null ? "." + type : "", out _localizedFileName)) return _localizedFileName;
            }

            return null;
        }



        public NSDictionary infoDictionary()
        {
            // Cached after the first successful load; Info.plist is read only when
            // NSBundle-Info.plist gives null.
            if (info == null)
            {
                // Load "Content\NSBundle-Info.plist" (Cocos2D resource files)
                info = NSMutableDictionary.dictionaryWithContentsOfFile(contentDirectory + "NSBundle-Info.plist");
                if (info == null)
                {
                    // Load "Content\Info.plist" (Game/App specific file)
                    info = NSMutableDictionary.dictionaryWithContentsOfFile(contentDirectory + "Info.plist");
                }
            }

            // Stored in info, so later calls return this same dictionary without trying the files
            // again.
            if (info == null)
            {
                // return an object with at least the CFBundleVersion key and default value of zero (No missing keys)
                info = NSMutableDictionary.dictionary();
                info.setObject("0.0.0", "CFBundleVersion");
            }

            return info;
        }

        private void ReadFileList()
        {
            // Runs at most once per instance. A missing filelist.txt leaves an empty set, so every
            // later FileExists returns false.
            if (fileList != null) return;

            var fileListContent = NSFileManager.defaultManager()._readFileAsString(contentDirectory + "filelist.txt");
            if (fileListContent == null)
            {
                fileList = new Dictionary<string, bool>();
            }
            else
            {
                // Accepts CRLF or LF line ends and drops empty lines. Lines are not trimmed, and
                // duplicates collapse into one key.
                var files = fileListContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                fileList = new Dictionary<string, bool>(files.Length);
                foreach (var file in files)
                {
                    fileList[file] = true;
                }
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive through the dictionary's default string comparer,
        /// and anything outside the prefix is reported as absent.
        /// </summary>
        public bool FileExists(string path)
        {
            // Bundles should only consider files with the Content directory
            if (!path.StartsWith(contentDirectory))
            {
                return false;
            }

            ReadFileList();

            // We strip of the content directory now and search rest
            path = path.Substring(contentDirectory.Length);
            return fileList.ContainsKey(path);
        }

        /// <summary>
        /// Example: ("Content\hero", ".png") gives "Content\hero.&lt;CurrentCultureName&gt;.png";
        /// LocalizedPath2 does the same with CurrentLanguage.
        /// </summary>
        internal static string LocalizedPath1(string pathWithoutExtension, string extensionIncludingDot)
        {
            return string.Concat(pathWithoutExtension, ".", NSObject.CurrentCultureName, extensionIncludingDot);
        }

        /// <summary>
        /// Splits off the extension with Path.GetExtension, so "Content\hero.png" is handled as
        /// ("Content\hero", ".png").
        /// </summary>
        internal static string LocalizedPath1(string path)
        {
            var extension = Path.GetExtension(path);
            return LocalizedPath1(path.Substring(0, path.Length - extension.Length), extension);
        }

        internal static string LocalizedPath2(string pathWithoutExtension, string extensionIncludingDot)
        {
            return string.Concat(pathWithoutExtension, ".", NSObject.CurrentLanguage, extensionIncludingDot);
        }

        internal static string LocalizedPath2(string path)
        {
            var extension = Path.GetExtension(path);
            return LocalizedPath2(path.Substring(0, path.Length - extension.Length), extension);
        }

        internal bool LocalizedFileExists(string pathWithoutExtension, string extensionIncludingDot, out string localizedPath)
        {
            // First check if the localized version with the country specific words exists
            var p1 = LocalizedPath1(pathWithoutExtension, extensionIncludingDot);
            if (p1 != null && FileExists(p1))
            {
                localizedPath = p1;
                return true;
            }

            // Next check if the localized version with only the language specific words exists
            var p2 = LocalizedPath2(pathWithoutExtension, extensionIncludingDot);
            if (FileExists(p2))
            {
                localizedPath = p2;
                return true;
            }

            // No localized versions was found. Check if we have one default version instead
            localizedPath = pathWithoutExtension + extensionIncludingDot;
            return FileExists(localizedPath);
        }

        internal bool LocalizedFileExists(string path, out string localizedPath)
        {
            var extension = System.IO.Path.GetExtension(path);
            return LocalizedFileExists(path.Substring(0, path.Length - extension.Length), extension, out localizedPath);
        }

        /// <summary>
        /// Filters the relative keys by plain suffix and prefix. directory is therefore given
        /// without the Content prefix, and type matches any ending, not only a whole extension.
        /// Results come in the order of the dictionary's enumeration.
        /// </summary>
        public NSArray pathsForResourcesOfType(string type, string directory)
        {
            ReadFileList();

            var result = NSMutableArray.arrayWithCapacity(100);

            foreach (var key in fileList.Keys)
            {
                if (key.EndsWith(type) && key.StartsWith(directory))
                {
                    result.addObject(key);
                }
            }

            return result;
        }
    }
}
