/*
 * Describes a serialisable tree of asset folders and files under one root held by Storage, where
 * each file carries a location and a hash. Folder.Contain turns a file on disk into a path that
 * starts at its AssetData segment, then looks that path up among the folder's direct files. Helper
 * supplies the values stored in the tree: a recursive byte total for a directory and an uppercase
 * hex MD5 of a file's contents.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using VELSALIO;

namespace VELSALIO.AssetData {
    [Serializable]
    public class Storage {
        public Folder folder = new Folder();
    }

    [Serializable]
    public class Folder {
        public string guid;
        public string location;
        public long size;

        public List<Folder> folders;
        public List<File> files;

        /// <summary>
        /// Searches only this folder's own files list, not nested folders, and the list must be
        /// non-null. The match is exact and case-sensitive once slashes are normalised on both
        /// sides.
        /// </summary>
        public bool Contain(FileInfo fileInfo) {
            var index = fileInfo.FullName.IndexOf("AssetData");
            if (index == -1) {
                throw new Exception("Exception while finding path relative to parent.");
            }

            // Keeps the full path from the first AssetData occurrence onward. For example,
            // C:\game\AssetData\maps\a.png becomes AssetData\maps\a.png, and then
            // AssetData/maps/a.png after the replace.
            string relativePath = fileInfo.FullName.Substring(index);
            relativePath = relativePath.Replace("\\", "/");

            for (int i = 0; i < files.Count; i++) {
                if (files[i].location.Replace("\\","/") == relativePath) {
                    return true;
                }
            }
            return false;
        }
    }


    [Serializable]
    public class File {
        public string location;
        public string hash;
    }


    public class Helper {
        /// <summary>
        /// Adds up file lengths depth-first through every subdirectory, so an empty directory gives
        /// 0.
        /// </summary>
        public static long GetDirectorySize(DirectoryInfo directory) {
            //Size of files inside directory
            long size = 0;
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files) {
                size += file.Length;
            }
            DirectoryInfo[] childDirectories = directory.GetDirectories();
            foreach (DirectoryInfo childDirctory in childDirectories) {
                size += GetDirectorySize(childDirctory);
            }
            return size;
        }


        /// <summary>
        /// Writes two uppercase hex digits per hash byte, which is 32 characters for MD5. If the
        /// file cannot be opened or read, the error is logged and an empty string is returned.
        /// </summary>
        public static string CalculateMD5Hash(System.String filePath) {
            var builder = new System.Text.StringBuilder();

            try {
                //Calculate the hash value of the file
                using (var md5 = MD5.Create()) {
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
                        byte[] hashValue = md5.ComputeHash(stream);
                        for (int i = 0; i < hashValue.Length; i++) {
                            builder.Append(hashValue[i].ToString("X2"));
                        }
                    }
                }
            }
            catch (Exception ex) {
                Debug.LogError("Failed to find md5 hash: " + ex.Message);
            }

            return builder.ToString();
        }
    }
}
