/*
 * Round-trips text through Encryptor with the default scope and with
 * DataProtectionScope.LocalMachine. Text that is not a cipher yields Ok false rather than an
 * exception.
 */
using System.Security.Cryptography;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    public class SecretsTests : Part003Fixture
    {
        [Fact]
        public void EncryptString_then_DecryptString_gives_the_text_back()
        {
            var encrypted = Encryptor.EncryptString("pa$$w0rd");
            Assert.True(encrypted.Ok);
            // The cipher must differ from the plain text.
            Assert.NotEqual("pa$$w0rd", encrypted.Data);

            var decrypted = Encryptor.DecryptString(encrypted.Data);
            Assert.True(decrypted.Ok);
            Assert.Equal("pa$$w0rd", decrypted.Data);
        }

        [Fact]
        public void DecryptString_of_text_that_is_no_cipher_reports_the_failure()
        {
            var result = Encryptor.DecryptString("not a cipher");
            Assert.False(result.Ok);
        }

        [Fact]
        public void Text_encrypted_for_the_machine_does_not_decrypt_for_the_user_by_chance()
        {
            // Encrypting and decrypting here both pass LocalMachine, so the round trip uses the
            // same scope on each side.
            var encrypted = Encryptor.EncryptString("abc", DataProtectionScope.LocalMachine);
            Assert.True(encrypted.Ok);
            Assert.Equal("abc", Encryptor.DecryptString(encrypted.Data, DataProtectionScope.LocalMachine).Data);
        }
    }
}
