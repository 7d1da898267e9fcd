/*
 * Reads an encrypted file into a shared static buffer and decrypts it in place, encrypts a
 * caller's buffer the same way, and names the storage format of an image. Both directions hash a
 * fixed byte string with MD5 through the ApiInvoker CryptoAPI wrappers and derive an RC2 key from
 * that hash. Both also XOR the first 16 bytes of the ciphertext with HeadKey: the XOR is undone
 * before decrypting and applied after encrypting. FileBytes is the state shared by LoadFile and
 * DecryptDts, so it must hold the data before DecryptDts runs, and afterwards it holds only the
 * plaintext. A failure inside either crypto method shows a message box and returns false instead
 * of throwing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
namespace SSDTS
{
    public static class Main
    {
        /// <summary>
        /// After LoadFile this holds the raw file; DecryptDts then replaces it with a shorter array
        /// that holds only the plaintext. DecryptDts works on whatever array is here.
        /// </summary>
        public static Byte[] FileBytes;//存储文件数据
        
        /// <summary>
        /// 从文件路径中读取文件并解密文件内容
        /// </summary>
        public static bool LoadFile(String FilePath)
        {
            // FileShare.ReadWrite lets the file be opened even while another process still has it
            // open for writing.
            using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The whole file goes into one array, so its length has to fit in an Int32.
                Int32 FileLength = (Int32)fs.Length;
                FileBytes= new Byte[FileLength];
                fs.Read(FileBytes, 0, FileLength);
                fs.Close();
            }
            // Loading succeeds only if every decryption step does. On failure, FileBytes is left
            // as far as the failing step got.
            return DecryptDts();
        }

       
        /// <summary>
        /// A 16-byte mask XORed over the start of the ciphertext. DecryptDts and EncryptDts must
        /// use the same value, or neither can read what the other writes.
        /// </summary>
        public static Byte[] HeadKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        /// <summary>
        /// 利用文件头部密钥128位，将文件内容进行解密
        /// </summary>
        public unsafe static bool DecryptDts()
        {
            // Handles start at zero so the finally block can tell which ones were acquired and
            // still need releasing.
            IntPtr hMyProv = new IntPtr(0);
            IntPtr hMyHash = new IntPtr(0);
            IntPtr hMyKey = new IntPtr(0);
            try
            {
            // Undoes the header XOR that EncryptDts applies after encrypting. A buffer shorter
            // than 16 bytes throws here, and the catch reports it.
            for(Int32 i=0;i<HeadKey.Length;i++)
            {
                FileBytes[i]= (Byte)(FileBytes[i] ^ HeadKey[i]);
            }
            bool ret;
            
            //固定密钥，Unicode编码
            Byte[] MyKey = new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            
           
                // A verify context needs no stored key container, which is enough here because the
                // key is derived from a hash rather than loaded.
                ret = ApiInvoker.CryptAcquireContext(out hMyProv, new IntPtr(0), new IntPtr(0), (uint)ApiInvoker.CryptProvRc.PROV_RSA_FULL, (uint)ApiInvoker.CryptAcquireContextAccessFlags.CRYPT_VERIFYCONTEXT);
                
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptAcquireContext False");
                    return false;
                }
                //创建散列对象
               
                ret = ApiInvoker.CryptCreateHash(hMyProv, ApiInvoker.ALG_ID.CALG_MD5, new IntPtr(0), 0, out hMyHash);
                // Both methods hash the same bytes with MD5 and derive RC2 from that hash, so they
                // end up with the same key.
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptCreateHash False");
                    return false;
                }
                //计算散列
                ret = ApiInvoker.CryptHashData(hMyHash, MyKey, (uint)MyKey.Length, 0);
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptHashData False");
                    return false;
                }
                //从散列中获得对称密钥
                
                ret =ApiInvoker.CryptDeriveKey(hMyProv,ApiInvoker.ALG_ID.CALG_RC2,hMyHash,0,ref hMyKey);
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptDeriveKey False");
                    return false;
                }

                UInt32 MyCount = 0;
                // fixed pins FileBytes so CryptDecrypt can write the plaintext back through the
                // pointer. Final is 1, so the padding is removed and MyCount comes back as the
                // plaintext length, for example 104 ciphertext bytes giving 100.
                fixed (Byte* Pbyte = FileBytes)
                {
                    MyCount = (UInt32)FileBytes.Length;
                    ret = ApiInvoker.CryptDecrypt(hMyKey, (IntPtr)0, 1, 0, Pbyte, ref MyCount);
                }
              
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptDecrypt False");
                    return false;
                }
                //解密后的长度不含填充
                Array.Resize(ref FileBytes, (Int32)MyCount);
                // Each handle is set to zero right after it is freed, so the finally block does
                // not free it a second time.
                ret = ApiInvoker.CryptDestroyHash(hMyHash);
                hMyHash = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptDestroyHash False");
                    return false;
                }
                ret = ApiInvoker.CryptDestroyKey(hMyKey);
                hMyKey = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptDestroyKey False");
                    return false;
                }
                ret = ApiInvoker.CryptReleaseContext(hMyProv, 0);
                hMyProv = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("DecryptDts CryptReleaseContext False");
                    return false;
                }


            return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("DecryptDts Error:" + ex.Message);
                return false;
            }
            finally
            {
                //提前返回或出错时也释放句柄
                if (hMyHash != IntPtr.Zero) ApiInvoker.CryptDestroyHash(hMyHash);
                if (hMyKey != IntPtr.Zero) ApiInvoker.CryptDestroyKey(hMyKey);
                if (hMyProv != IntPtr.Zero) ApiInvoker.CryptReleaseContext(hMyProv, 0);
            }
            
        }

        /// <summary>
        /// Encrypts, in place, the data at the start of Buffer. The last 1 MiB of Buffer must be
        /// spare room for padding. FileLength receives the number of leading bytes of Buffer that
        /// hold the result.
        /// </summary>
        public unsafe static bool EncryptDts(ref Byte[] Buffer,out Int32 FileLength)
        {
            FileLength = 0;
            IntPtr hMyProv = new IntPtr(0);
            IntPtr hMyHash = new IntPtr(0);
            IntPtr hMyKey = new IntPtr(0);
            try
            {
                bool ret;

                //固定密钥，Unicode编码
                Byte[] MyKey = new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

               
                    ret = ApiInvoker.CryptAcquireContext(out hMyProv,new IntPtr(0) , new IntPtr(0), (uint)ApiInvoker.CryptProvRc.PROV_RSA_FULL, (uint)ApiInvoker.CryptAcquireContextAccessFlags.CRYPT_VERIFYCONTEXT);
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptAcquireContext False");
                    return false;
                }

                //创建散列对象

                ret = ApiInvoker.CryptCreateHash(hMyProv, ApiInvoker.ALG_ID.CALG_MD5, new IntPtr(0), 0, out hMyHash);

                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptCreateHash False");
                    return false;
                }
                //计算散列
                ret = ApiInvoker.CryptHashData(hMyHash, MyKey, (UInt32)MyKey.Length, 0);
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptHashData False");
                    return false;
                }
                //从散列中获得对称密钥

                ret = ApiInvoker.CryptDeriveKey(hMyProv, ApiInvoker.ALG_ID.CALG_RC2, hMyHash,0, ref hMyKey);
                
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptDeriveKey False");
                    return false;
                }

                UInt32 MyCount = 0;
                fixed (Byte* Pbyte = Buffer)
                {
                    // The plaintext length is the array length minus 1 MiB, and the capacity
                    // passed is the full array length. Example: a 1048676-byte array holds 100
                    // data bytes, and RC2's 8-byte blocks pad them to 104.
                    MyCount = (uint)(Buffer.Length - 1024 * 1024 *1);
                   
                    ret = ApiInvoker.CryptEncrypt(hMyKey, new IntPtr(0), 1, 0, Pbyte, ref MyCount, MyCount + 1024*1024*1);
                    // MyCount now holds the padded ciphertext length, so that is what the caller
                    // gets.
                    FileLength =(int) MyCount;
                }

                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptEncrypt False");
                    return false;
                }
                ret = ApiInvoker.CryptDestroyHash(hMyHash);
                hMyHash = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptDestroyHash False");
                    return false;
                }
                ret = ApiInvoker.CryptDestroyKey(hMyKey);
                hMyKey = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptDestroyKey False");
                    return false;
                }
                ret = ApiInvoker.CryptReleaseContext(hMyProv, 0);
                hMyProv = IntPtr.Zero;
                if (ret == false)
                {
                    MessageBox.Show("EncryptDts CryptReleaseContext False");
                    return false;
                }

                // The header XOR comes after encryption so that DecryptDts, which XORs first, gets
                // back the plain ciphertext before it decrypts.
                for (Int32 i = 0; i < HeadKey.Length; i++)
                {
                    Buffer[i] = (Byte)(Buffer[i] ^ HeadKey[i]);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("EncryptDts Error:" + ex.Message);
                return false;
            }
            finally
            {
                //提前返回或出错时也释放句柄
                if (hMyHash != IntPtr.Zero) ApiInvoker.CryptDestroyHash(hMyHash);
                if (hMyKey != IntPtr.Zero) ApiInvoker.CryptDestroyKey(hMyKey);
                if (hMyProv != IntPtr.Zero) ApiInvoker.CryptReleaseContext(hMyProv, 0);
            }

        }

        /// <summary>
        /// Maps the image's RawFormat GUID to a short format name by testing the known formats in
        /// turn. MemoryBmp, the format of bitmaps built in memory rather than decoded from a file,
        /// is also reported as Bmp. Anything unmatched gives Unknown.
        /// </summary>
        public static String GetImageRawFormat(Image Img)
        {
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
            {
                return "Bmp";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
            {
                return "Emf";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Exif.Guid)
            {
                return "Exif";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
            {
                return "Gif";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Icon.Guid)
            {
                // The names are short, extension-like strings, so Icon gives Ico and Jpeg gives
                // Jpg.
                return "Ico";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
            {
                return "Jpg";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid)
            {
                return "Bmp";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
            {
                return "Png";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Tiff.Guid)
            {
                return "Tiff";
            }
            if (Img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid)
            {
                return "Wmf";
            }
            return "Unknown";
        }




    }
}
