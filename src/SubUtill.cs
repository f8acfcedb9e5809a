using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using ChemiJson;
using System.Linq;
using System;
using System.IO;
using Resources2DDL;


public class SubUtill
{
    public static int m_iServerTimeStamp = 0;

    public static string GetGameMarketLink()
    {
        string resultUrl = "https://play.google.com/store/apps/details?id=com.tortero.syuseka.aos";

        return resultUrl;
    }

    #region 로그출력
    public static void ShowLog(bool msg)
    {
    }

    public static void ShowLog(string msg)
    {
        #if SHOW_LOG
		Debug.Log(msg);
        #endif
    }

    public static void ShowLog(int msg)
    {
        #if SHOW_LOG
		Debug.Log(msg);
        #endif
    }
    #endregion

    #region api코드 체크
    public static string GetApiCode(string api)
    {
        char[] apiChars = api.ToCharArray();
        byte[] asciiBytes = System.Text.Encoding.ASCII.GetBytes(api.ToCharArray());
        int apiCode = 0;
        for (int i = 0; i < asciiBytes.Length; ++i)
        {
            apiCode += asciiBytes[i];
        }
        return "Code : " + apiCode.ToString();
    }
    #endregion

    #region 1:1 문의
    private static string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public static void InQuireOpen()
    {
        string emailAddr = "mobile.support@tortero.com";
        string subject = EscapeURL("【ｲｷﾉｺﾚ！終末世界】 " + PlayerManager.GetInst().GetNickName());
        string body = EscapeURL("■お問い合わせ内容\n" +
                             "問い合わせ時間 : " + System.DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + "\n" +
                             "問い合わせ内容 : \n\n\n\n" +
                             "※決済に関するお問い合わせの場合、より迅速な対応のために、" +
                             "スクリーンショットなどの決済情報の添付をお願い申し上げます。\n" +
                             "■ユーザー情報\n" +
                             "ユーザー名 : " + PlayerManager.GetInst().GetNickName() + "\n" +
                             "ユーザーID : " + PlayerManager.GetInst().ChannelId + "\n\n" +
                             "■端末情報\n" +
                             "Device Model : " + SystemInfo.deviceModel + "\n" +
                             "Device OS : " + SystemInfo.operatingSystem + "\n" +
                             "Game Version : " + GetClientVer() + "\n\n" +
                             "■注意事項\n" +
                             "▼お問い合わせの内容や状況などにより、返信まで時間が掛かる場合がございます。\n" +
                             "▼土日祝日・弊社休業期間中の返信は、基本的に翌営業日以後になります。\n" +
                             "▼ゲームの攻略情報については、お答えしておりません。\n" +
                             "▼商品アイディア、企画提案は受け付けておりません。\n" +
                             "▼日本語以外でのサポートは行っておりません。\n" +
                             "▼返信メール文面の一部や全文の転載、使用はご遠慮ください。\n\n" +
                             "▼24時間を過ぎてもサポートから返信が来ない場合\n" +
                             "サポートからの回答が迷惑メールフォルダに振り分けられていたり、\n" +
                             "メール受信設定が原因となり受信が出来ていないことが考えられます。\n" +
                             "ドメイン「＠tortero.com」の受信許可設定を行ってください。");
        Application.OpenURL("mailto:" + emailAddr + "?subject=" + subject + "&body=" + body);
    }
    #endregion

    #region http 문자열 파싱
    public static int ParseResponseCode(string statusLine)
    {
        string[] toks = statusLine.Split(' ');
        return Int32.Parse(toks[1]);
    }
    #endregion

    public static string GetClientVer()
    {
        int PublishVer = int.Parse("35") + 100;

        string ClientVer = PublishVer.ToString().Substring(0, 1) + ".";
        ClientVer += (PublishVer.ToString().Substring(1, 1) + ".");
        ClientVer += (PublishVer.ToString().Substring(2, 1));
        return ClientVer;
    }

    #region 인증번호 체크
    public static bool NickNameCheck(string str)
    {
        for (int i = 0; i < str.Length; ++i)
        {
            if (!IsKorean(str[i]) && !IsEnglish(str[i]) && !IsNumeric(str[i]))
            {
                if (str[i].Equals(' '))
                {
                    continue;
                }
                else if (IsChinese(str[i]))
                {
                    continue;
                }
                else if (char.IsSurrogatePair(str, i) &&
                         char.ConvertToUtf32(str, i) >= 0x20000 && char.ConvertToUtf32(str, i) <= 0x2A6DF) // CJK통합 한자 확장 B
                {
                    ++i;
                    continue;
                }
                else if (IsJapanese(str[i]))
                {
                    continue;
                }
                return false;
            }
        }
        return true;
    }

    public static bool MappingIdCheck(string str)
    {
        for (int i = 0; i < str.Length; ++i)
        {
            bool bChecked = false;
            if (IsEnglish(str[i]))
            {
                bChecked = true;
            }
            if (IsNumeric(str[i]))
            {
                bChecked = true;
            }
            if (bChecked == false)
            {
                return false;
            }
        }

        return true;
    }

    public static bool MappingPasswordCheck(string str)
    {
        for (int i = 0; i < str.Length; ++i)
        {
            if (IsKorean(str[i]))
            {
                return false;
            }
            if (IsChinese(str[i]))
            {
                return false;
            }
            if (IsJapanese(str[i]))
            {
                return false;
            }
        }

        return true;
    }


    public static bool IsKorean(char ch)
    {
        if ((ch >= 0xAC00 && ch <= 0xD7AF) || // 한글 완성형
            (ch >= 0x3131 && ch <= 0x318F) || // 한글 호환형
            (ch >= 0x1100 && ch <= 0x11FF))    // 한글 자모
        {
            return true;
        }
        return false;
    }

    public static bool IsEnglish(char ch)
    {
        if ((ch >= 'a' && ch <= 'z') ||
           (ch >= 'A' && ch <= 'Z'))
        {
            return true;
        }

        return false;
    }

    public static bool IsChinese(char ch)
    {
        if ((ch >= 0x20000 && ch <= 0x2A6DF) || // CJK통합 한자 확장 B
            (ch >= 0x4E00 && ch <= 0x9FFF) || // CJK통합 한자, 20992자
            (ch >= 0x3400 && ch <= 0x4DBF) || // CJK통합 한자 확장 A, 6592
            (ch >= 0xF900 && ch <= 0xFAFF))    // CJK호환 한자
        {
            return true;
        }
        return false;
    }

    public static bool IsJapanese(char ch)
    {
        if ((ch >= 0x3040 && ch <= 0x309F) ||
            (ch >= 0x30A0 && ch <= 0x30FF))
        {
            return true;
        }
        return false;
    }

    public static bool IsNumeric(char ch)
    {
        if (ch >= '0' && ch <= '9')
        {
            return true;
        }
        return false;
    }

    public static bool IsAllowedCharacter(char ch, string allowedCharacters)
    {
        return allowedCharacters.Contains(ch);
    }
    #endregion

    public static byte[] StringToByteArray(string hex)
    {
        return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).
        Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
    }

    //확률 배열 2차원에서 값을 추출해주는 함수.
    public static int GetTwoArrayRandomValue(int[,] array)
    {
        //총 확률 값을 계산한다.
        int iTotalProbabilityValue = 0;
        for (int i = 0; i < array.GetLength(0); ++i)
        {
            iTotalProbabilityValue += array[i, 1];
        }

        //총 확률 값 중에서 랜덤한 값을 가져온다.
        int iRandomIndex = UnityEngine.Random.Range(1, iTotalProbabilityValue + 1);

        //반환할 값을 선언한다.
        int returnValue = 0;

        //순환해서 값을 빼며 최소한계값에서 0이되었을 경우 해당하는 id를 리턴한다.
        for (int i = 0; i < array.GetLength(0); ++i)
        {
            iRandomIndex -= array[i, 1];
            if (iRandomIndex <= 0)
            {
                returnValue = array[i, 0];
                break;
            }
        }

        return returnValue;
    }

    public static Vector2 GetRandomMoveDir()
    {
        Vector3 pDefrectDir = Vector3.up;

        int iRand = UnityEngine.Random.Range(0, 361);
        Quaternion pQuaternion = Quaternion.Euler(0, 0, iRand);

        return pQuaternion * pDefrectDir;
    }

    public static Dictionary<string, int> SplitField(string strFields)
    {
        string[] fields = strFields.Split(';');
        Dictionary<string, int> dicFieldIndex = new Dictionary<string, int>();
        for (int i = 0; i < fields.Length; i++)
        {
            if (i == fields.Length - 1)
            {
                fields[i] = fields[i].Substring(0, fields[i].Length - 1);
            }
            dicFieldIndex[fields[i]] = i;
        }
        return dicFieldIndex;
    }

    public static int GetServerTime()
    {
        return SubUtill.DateTimeToSecondTime(DateTime.UtcNow) + m_iServerTimeStamp;
    }

    public static DateTime SecondTimeToDateTime(int nowTime)
    {
        DateTime pOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return pOrigin.AddSeconds(nowTime);
    }

    public static int DateTimeToSecondTime(DateTime dateTime)
    {
        DateTime pOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        int nowTime = (int)Math.Floor((dateTime - pOrigin).TotalSeconds);
        return nowTime;
    }

    public static string GetStringDayBySecond(float time)
    {
        int Min = (int)time / 60;

        int Second = (int)time % 60;

        int Hour = Min / 60;
        string remainTime = string.Empty;

        int day = Hour / 24;

        Min %= 60;
        Hour %= 24;

        if (day > 0)
        {
            remainTime += day + LanguageManager.GetInst().GetText("DAY") + " ";
        }

        return remainTime;
    }

    public static string GetStringTimeBySecond(float time)
    {
        int Min = (int)time / 60;

        int Second = (int)time % 60;

        int Hour = Min / 60;
        string remainTime = string.Empty;

        int day = Hour / 24;

        Min %= 60;
        Hour %= 24;

        if (day > 0)
        {
            remainTime += day + LanguageManager.GetInst().GetText("DAY") + " ";
        }

        remainTime += string.Format("{0:00}" + LanguageManager.GetInst().GetText("HOUR") + " {1:00}" + LanguageManager.GetInst().GetText("MIN") + " {2:00}" + LanguageManager.GetInst().GetText("SEC"), Hour, Min, Second);

        return remainTime;
    }

    public static string GetTimeBySecond(float time)
    {
        int Min = (int)time / 60;

        int Second = (int)time % 60;

        int Hour = Min / 60;
        string remainTime = string.Empty;

        int day = Hour / 24;

        Min %= 60;
        Hour %= 24;

        if (day > 0)
        {
            remainTime += day + LanguageManager.GetInst().GetText("DAY") + " ";
        }

        remainTime += string.Format("{0:00}:{1:00}:{2:00}", Hour, Min, Second);

        return remainTime;
    }

    #region json 배열을 파싱하는 함수

    //Float 1차원 배열을 얻는다.
    public static float[] GetFloatOneArrayStr(string strArray)
    {
        JsonTextParser parser = new JsonTextParser();
        JsonArrayCollection arrSpawn = (JsonArrayCollection)parser.Parse(strArray);
        float[] array = new float[arrSpawn.Count];

        for (int i = 0; i < arrSpawn.Count; i++)
        {
            array[i] = float.Parse(arrSpawn[i].GetValue().ToString());
        }

        return array;
    }

    //INT 1차원 배열을 얻는다.
    public static int[] GetIntOneArrayStr(string strArray)
    {
        JsonTextParser parser = new JsonTextParser();
        JsonArrayCollection arrSpawn = (JsonArrayCollection)parser.Parse(strArray);
        int[] array = new int[arrSpawn.Count];

        for (int i = 0; i < arrSpawn.Count; i++)
        {
            array[i] = int.Parse(arrSpawn[i].GetValue().ToString());
        }

        return array;
    }

    //INT 2차원 배열을 얻어온다.
    public static int[,] GetIntTwoArrayStr(string strArray, int size)
    {
        JsonTextParser parser = new JsonTextParser();
        JsonArrayCollection array = (JsonArrayCollection)parser.Parse(strArray);

        int[,] intArray = new int[array.Count, size];

        for (int i = 0; i < array.Count; ++i)
        {
            JsonArrayCollection spawnPointArray = (JsonArrayCollection)array[i];
            for (int j = 0; j < spawnPointArray.Count; ++j)
            {
                intArray[i, j] = int.Parse(spawnPointArray[j].GetValue().ToString());
            }
        }

        return intArray;
    }
    #endregion
    #region AES 암호화

    public static string FormatBytes(byte[] bytes)
    {
        string result = string.Empty;
        foreach (byte b in bytes)
            result += string.Format("{0:X2} ", b);
        return result;
    }

    #region HexStringToByte

    //바이트 배열을 16진수로 변환
    public static string BytesTo16String(byte[] bytes)
    {
        string s = "";
        for (int i = bytes.Length - 1; i >= 0; i--)
        {
            s += string.Format("{0:X2}", bytes[i]);
        }
        return s;
    }

    #endregion

    public static byte[] EncryptStringToBytes(string plainText)
    {
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException("plainText");

        byte[] encrypted;

        using (RijndaelManaged aesAlg = new RijndaelManaged())
        {
            string KeyStr = "YOUR_AES_KEY_16B";
            string IVStr = "YOUR_AES_IV_16B_";

            aesAlg.KeySize = 128;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Key = Encoding.UTF8.GetBytes(KeyStr);
            aesAlg.IV = Encoding.UTF8.GetBytes(IVStr);

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //평문 string을 csEncrypt로 쓴다.
                        swEncrypt.Write(plainText);
                    }

                    //리턴은 Encrypted된 byte 배열 형식
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        // Return the encrypted bytes from the memory stream.
        return encrypted;
    }



    public static string DecryptStringFromBytes(byte[] cipherText)
    {
        string KeyStr = "YOUR_AES_KEY_16B";
        string IVStr = "YOUR_AES_IV_16B_";

        // Check arguments. 
        if (cipherText == null || cipherText.Length <= 0)
            throw new ArgumentNullException("cipherText");

        // Declare the string used to hold 
        // the decrypted text. 
        string plaintext = null;

        // Create a RijndaelManaged object 
        // with the specified key and IV. 
        using (RijndaelManaged aesAlg = new RijndaelManaged())
        {
            aesAlg.KeySize = 128;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Key = Encoding.UTF8.GetBytes(KeyStr);
            aesAlg.IV = Encoding.UTF8.GetBytes(IVStr);

            // Create a decryptor to perform the stream transform.
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for decryption. 
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream 
                        // and place them in a string.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

        }

        return plaintext;
    }
    #endregion
}
