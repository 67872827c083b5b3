/*
 * A single shared key=value store kept in memory and backed by one UTF-8 text file. Set fileName
 * first: it empties the memory and loads that file, or creates an empty file if none exists. After
 * that, the indexer reads only from memory. Each write to the indexer rewrites the whole file from
 * the dictionary, so every change reaches disk at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PlayMusicByTimer
{
    /// <summary>
    /// 配置文件：config.lst，每行一个 key=value（UTF-8）
    /// </summary>
    public class ConfigFile
    {
        private static readonly ConfigFile instanse = new ConfigFile();
        private readonly Dictionary<string, string> gdictValues = new Dictionary<string, string>();
        private string gsFileName = string.Empty;

        /// <summary>
        /// 全局唯一的配置文件
        /// </summary>
        public static ConfigFile Instanse
        {
            get { return instanse; }
        }

        /// <summary>
        /// 配置文件的路径：设置时读入该文件，文件不存在时创建
        /// </summary>
        public string fileName
        {
            get { return gsFileName; }
            set
            {
                gsFileName = value;
                gdictValues.Clear();
                if (!File.Exists(gsFileName))
                {
                    File.WriteAllText(gsFileName, string.Empty, Encoding.UTF8);
                    return;
                }
                foreach (string sLine in File.ReadAllLines(gsFileName, Encoding.UTF8))
                {
                    // Only the first '=' splits a line, so "a=b=c" gives key "a" and value "b=c".
                    // A line with no '=', or one starting with '=', is skipped (iEquals is -1 or
                    // 0).
                    int iEquals = sLine.IndexOf('=');
                    if (iEquals > 0)
                    {
                        // When a key appears twice, the later line wins.
                        gdictValues[sLine.Substring(0, iEquals)] = sLine.Substring(iEquals + 1);
                    }
                }
            }
        }

        /// <summary>
        /// 读：没有该项时返回 ""；写：立即保存到文件
        /// </summary>
        public string this[string sKey]
        {
            get
            {
                string sValue;
                return gdictValues.TryGetValue(sKey, out sValue) ? sValue : string.Empty;
            }
            set
            {
                // Null is stored as "", so a read cannot tell an unset key from one set to null or
                // "".
                gdictValues[sKey] = value ?? string.Empty;
                StringBuilder sbText = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in gdictValues)
                {
                    // Lines are written in the dictionary's enumeration order, with CRLF endings.
                    sbText.Append(kv.Key).Append('=').Append(kv.Value).Append("\r\n");
                }
                File.WriteAllText(gsFileName, sbText.ToString(), Encoding.UTF8);
            }
        }
    }
}
