#define IV_DEBUG_ON

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class IVSecureUtil
{
    /// <summary>
    /// 역순으로 변환한 문자열을 만든다.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string reverse(string s)
    {
        // Builds the result one character at a time from the end, so "abc" gives "cba"; a null
        // argument throws at s.Length.
        string result = "";
        for (int i = s.Length - 1; i >= 0; i--) {
            result += s[i];
        }
        return result;
    }

    public static string MD5Encrpt(string plainText) {
        MD5 md5 = MD5.Create();
        byte[] encryptBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(plainText));
        StringBuilder encryptString = new StringBuilder();
        foreach (byte encryptByte in encryptBytes) {
            // "x2" writes each of the 16 digest bytes as two lowercase hex digits, so the result
            // is always 32 characters long.
            encryptString.Append(encryptByte.ToString("x2"));
        }

        return encryptString.ToString();
    }

    public static string decoding64(string str)
    {
        string result = "";
        // Null or empty input returns the empty string without any decoding.
        if (str != null && str.Length > 0)
        {
            Encoding utf8 = Encoding.UTF8;
            try
            {                
                result = utf8.GetString(Convert.FromBase64String(str));
                Debug.Log("Decoding64 Successed!! " + str + " -> " + result);
            }
            catch
            {
                // Input that is not valid Base64 comes back unchanged, so a caller can tell a
                // failed decode from plain text only through the log.
                result = str;
                Debug.Log("Decoding64 Failed!! result : " + result);
            }
        }

        return result;
    }

    /// <summary>
    /// 기기 고유값을 가져온다.
    /// </summary>
    /// <returns></returns>
    public static string getDeviceID()
    {
        return UnityEngine.SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// URL에 대해서 암호화 한다.
    /// ?를 기준으로 url을 분리하고 뒷쪽값에 대해서 암호화를 수행한다.
    /// &에 대해서 각 항목별로 분리하고 =를 기준으로 field/ value 로 분리하여 암호화를 수행한다.
    /// field는 암호화를 수행하지 않는다.
    /// value는 단방향 암호화된 md5와 양방향 암호화된 결과를 각각 세팅한다.
    /// 반환값은 field1=2d23ewf2v22w2f2f2f$&field1_PC=3423fwfdweff23ef32$& ... 형태가 된다.
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string encryptURL(string url)
    {
        // V3 : VERSION3
        if (IVAES.isUse() == false) {
            // Returns the URL as given, with no deviceid, no clientssl and no logging, when IVAES
            // reports it is not in use.
            return url;
        }

        string result = url;
        string[] listStr = url.Split ('?');
        // With no '?', nothing is encrypted; deviceid and clientssl are appended as plain query
        // parameters.
        if( listStr.Length == 1 )
        {
            // 암호화 대상 없음
            result = url + "?deviceid=" + getDeviceID() + "&clientssl=" + IVAES.getSSLType();
        }
        else if( listStr.Length == 2 )
        {
            // clientssl is appended before splitting, so in this branch it is encrypted like the
            // caller's own parameters.
            string[] fieldValueArray = (listStr [1] + "&clientssl=" + IVAES.getSSLType()).Split ('&');
	        IVAES aes = new IVAES();

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(listStr[0] + "?deviceid=" + getDeviceID());
            for ( int i = 0; i < fieldValueArray.Length; ++i )
	        {
                int index = fieldValueArray[i].IndexOf('=');
                // Pairs with no '=' or with an empty name (index 0) are dropped. For "a?x=1" the
                // result is
                // "a?deviceid=<id>&x=<E1>$&x_PC=<E2>$&clientssl=<E3>$&clientssl_PC=<E4>$", where
                // E1 is aes.Encrypt("1") and E2 encrypts the MD5 of "1".
                if (index > 0) {
                    string field = fieldValueArray[i].Substring(0, index);
                    string value = fieldValueArray[i].Substring(index + 1);
                    string fieldPC = field + "_PC";
                    string valuePC = MD5Encrpt(value);
                    value = aes.Encrypt(value);
    	            valuePC = aes.Encrypt(valuePC);

                    strBuilder.Append("&" + field + "=" + value + "$&" + fieldPC + "=" + valuePC + "$");
                }
	        }
            result = strBuilder.ToString();            
        }
        else
        {
            // More than one '?' leaves the URL unencrypted and only logs a warning.
            Debug.LogWarning ("urll error(too many ?):" + url);
            result = url;
        }        

        // 로그로 암호화된 내역을 확인한다.
        Debug.Log("[Encrypt URL in Client] begin --------------");
        Debug.Log("org url:\t" + url);
        Debug.Log("enc url:\t" + result);
        Debug.Log("[Encrypt URL in Client] end -----------------");
       
        return result;
    }

    /// <summary>
    /// 이미 암호화된 문자열인경우 true 아니면 false
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool IsEncryptedString(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;

        // A trailing '$' is the marker that encryptURL and encryptFields put on every value they
        // encrypt.
        if (str[str.Length - 1] == '$')
            return true;

        return false;
    }

    /// <summary>
    /// 넘어온 fields에 대해서 암호화 진행
    /// 단방향은 item 명_PC
    /// </summary>
    /// <param name="fields"></param>
    /// <returns></returns>
    public static IDictionary<string, string> encryptFields(IDictionary<string, string> fields)
    {
        // Builds a new dictionary and leaves the input untouched.
        IDictionary<string, string> resultFields = new Dictionary<string, string>();
        IVAES aes = new IVAES();
        foreach (var fieldItem in fields)

        {
            string fieldKey = fieldItem.Key;
            string fieldValue = fieldItem.Value;
            // Entries with a null or empty key are skipped.
            if (!string.IsNullOrEmpty(fieldKey))
            {
                if (fieldKey.Equals("deviceid"))
                {
                    resultFields.Add("deviceid", fieldValue);
                }
                else if (fieldValue.Length == 0)
                {
                    // An empty value needs its own branch because the last-character check below
                    // would throw on it; it is still encrypted and gets a _PC companion.
                    resultFields.Add(fieldKey, aes.Encrypt(fieldValue) + "$");
                    resultFields.Add(fieldKey + "_PC", aes.Encrypt(MD5Encrpt(fieldValue)) + "$");
                }
                else if (fieldValue[fieldValue.Length - 1] != '$')
                {
                    resultFields.Add(fieldKey, aes.Encrypt(fieldValue) + "$");
                    resultFields.Add(fieldKey + "_PC", aes.Encrypt(MD5Encrpt(fieldValue)) + "$");
                }
                else
                {
                    // Values already ending in '$' count as encrypted and are copied as they are,
                    // with no _PC entry. Because Add throws on a repeated key, input that holds
                    // both an unencrypted "x" and a key "x_PC" raises ArgumentException.
                    resultFields.Add(fieldKey, fieldValue);
                }
            }            
        }

        // 디바이스 아이디가 없다면 추가
        if (!resultFields.ContainsKey("deviceid"))
        {
            // deviceid is filled from the device only when the caller supplied none; a supplied
            // value is kept unencrypted.
            resultFields.Add("deviceid", getDeviceID());
        }

        return resultFields;
    }
}
