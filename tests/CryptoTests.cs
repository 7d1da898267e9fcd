/*
 * Checks the data.dts encryption against the .NET RC2 helper in Dts. LoadFile must decrypt what
 * Dts.Encrypt wrote and put the plain bytes in Main.FileBytes. EncryptDts must encrypt in place so
 * that Dts.Decrypt can undo it. Both must turn down input they cannot process with a false result
 * and one message, which the tests take from Ui.Run and compare as a whole.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SSDTS.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void LoadFile_decrypts_rc2_keyed_by_md5_of_the_key()
        {
            byte[] plain = Dts.Sample();
            Assert.True(Main.LoadFile(Dts.Write(Dts.Encrypt(plain))));
            Assert.Equal(plain, Main.FileBytes);
        }

        [Fact]
        public void EncryptDts_pads_and_encrypts_in_the_buffer_it_is_given()
        {
            byte[] plain = Dts.Sample();
            byte[] buffer = plain.Concat(new byte[1024 * 1024]).ToArray();
            int length;
            Assert.True(Main.EncryptDts(ref buffer, out length));
            // The padded length is the next multiple of 8 above the data length, with a whole
            // block added when the length is already a multiple: 20 bytes give (2 + 1) * 8 = 24,
            // and 16 bytes give 24 too.
            Assert.Equal((plain.Length / 8 + 1) * 8, length);
            // Only the first length bytes of the buffer are ciphertext, so the spare room is cut
            // off before decrypting.
            Assert.Equal(plain, Dts.Decrypt(buffer.Take(length).ToArray()));
        }

        [Fact]
        public void EncryptDts_fails_when_the_buffer_has_no_room_for_the_padding()
        {
            // EncryptDts gives the stand-in a buffer 1 MiB longer than the data: one without that
            // room makes MyCount negative, far past the buffer length CryptEncrypt is given.
            byte[] buffer = new byte[16];
            int length;
            var messages = Ui.Run(() => Assert.False(Main.EncryptDts(ref buffer, out length)));
            Assert.Equal(new[] { "EncryptDts CryptEncrypt False" }, messages);
        }

        [Fact]
        public void LoadFile_of_data_that_is_not_encrypted_fails_with_a_message()
        {
            // Dts.Write only supplies a path in the test folder. The file is then overwritten with
            // 19 bytes of text, which is not a whole number of 8-byte blocks.
            string path = Dts.Write(new byte[0], "short.txt");
            File.WriteAllText(path, "not a data.dts file");
            var messages = Ui.Run(() => Assert.False(Main.LoadFile(path)));
            Assert.Equal(new[] { "DecryptDts CryptDecrypt False" }, messages);
        }

        [Fact]
        public void LoadFile_rejects_bad_padding()
        {
            byte[] data = Dts.Encrypt(Dts.Sample());
            // Flipping bits in the last byte changes the final cipher block, so the decrypted
            // padding no longer checks out and the load is refused.
            data[data.Length - 1] ^= 0x55;
            var messages = Ui.Run(() => Assert.False(Main.LoadFile(Dts.Write(data))));
            Assert.Equal(new[] { "DecryptDts CryptDecrypt False" }, messages);
        }
    }
}
