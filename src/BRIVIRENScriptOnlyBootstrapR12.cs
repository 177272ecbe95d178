/*
 * Checks the program's own embedded resources against a fixed table of SHA-256 digests when run
 * with a self-test switch. In every other case it prints a notice, and may also show it in a
 * dialog. VerifyResources reports failure only by throwing. Main turns the outcome into an exit
 * code: 0 for verified, 1 for invalid and 3 for the notice path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

internal static class BRIVIRENScriptOnlyBootstrapR12 {
    /// <summary>
    /// Maps each bundled file name to its expected digest, written as 64 lowercase hex characters.
    /// The ordinal comparer makes keys case-sensitive.
    /// </summary>
    private static readonly Dictionary<string, string> Hashes = new Dictionary<string, string>(StringComparer.Ordinal) {{"Sense-Common.ps1","ec152cd5d37a0de0674f438ec3811b247fae5a4a56d2faba350743244e55541c"},{"Update-Sense.ps1","68349bb321dc3bfdfe8db6efd8510fbb27f36a208c498e2c435d701616278baf"},{"Install-Sense.ps1","11950fdfa2661c517b92140d35b1a883cfa9d5b7baa725a1afe9b79817263651"},{"Prepare-Sense.ps1","e0f953abf1efe504ec5cae347c97564a11daaa6678a14b85656c6ed49de2fe1d"},{"tls-helper.ps1","3f16ee6d751f9327e30135ad76b221e514f606b84756104a6a17c2d3ac2e8940"},{"sense-root-ca.pem","a13d881e11fe6df181b53841f9fa738a2d7ca9ae7be3d53c866f722b4242b013"},{"manifest.json","29a43f71636e77a80590b69b21608f7abda0337ccd038da744e48652be86d394"},{"native-installer.exe","fbc93661086ef714e76e7922385336bb6f099e15114da0a9ac62ba21b0a56b4a"},{"native-library.dll","ff52faec23e590dfc62ab1463d4ed6d9ca202e79394f8805abce466cd83cbd48"},{"native-ui.so","96b4f0234e8ffe4c9ed5eccbb44dd3a95caeb222e928bc5a56ef903c08817f2c"},{"support.html","a14b8c1f5e179ae22b287ebc6be6b967123e013af69f5f298faf23eaf346009f"},{"Update-Omni.ps1","06e7209575127523d45e18eb74256ede018ee2084976e1420bcea58399dcb486"},{"omni-manifest.json","43e29037b74a62ae6d55d98e31c1052223060de81968adf2d227b203cf63223f"},{"brand-ui.so","ff16e0bdad8c0c00042f4a63b472c87e9f27b0483b0c1fc36b60642d72e4d8ce"},{"Update-Brand.ps1","b54da5fd6cbbd226b9f97c8fced1ba0e63893edee9c2c75eed858df9b51f0305"},{"brand-manifest.json","17a688db313f75387d1c58295f8a1afaf3c63b477a4e95600c122cc1bb4ce2d9"},{"briviren-brand-wordmark.png","c076094f81ed12b6bc22738de4fd032696d915ebe3095cb4288dbfa4d0e06ccc"},{"briviren-brand-symbol.png","6600cdb55f4e2d834be0293ccb5008cd87d9dde25c47876ae6f08eb850c545eb"},{"brand-tray.png","8156307882f94d6d1b7bed716a9a5d5d6b4fe133446addb352321a1da960e29d"}};

    /// <summary>
    /// Throws InvalidDataException at the first failed check and returns normally only when every
    /// check passes.
    /// </summary>
    private static void VerifyResources() {
        Assembly asm = Assembly.GetExecutingAssembly();
        string[] names = asm.GetManifestResourceNames();
        // Both counts are pinned to 19, so adding or removing a resource means changing the table
        // and this literal together.
        if (Hashes.Count != 19 || names.Length != 19) throw new InvalidDataException("Lista de recursos divergente.");
        foreach (string name in names) {
            if (!name.StartsWith("BRIVIREN.", StringComparison.Ordinal) || !Hashes.ContainsKey(name.Substring(9))) throw new InvalidDataException("Recurso desconhecido.");
        }
        foreach (KeyValuePair<string, string> kv in Hashes) {
            using (Stream s = asm.GetManifestResourceStream("BRIVIREN." + kv.Key)) {
                // A resource that cannot be found gives a null stream, and an empty one is
                // rejected before any hashing.
                if (s == null || s.Length <= 0) throw new InvalidDataException("Recurso ausente ou vazio.");
                using (SHA256 sha = SHA256.Create()) {
                    // BitConverter yields uppercase pairs joined by dashes, such as "EC-15-2C".
                    // Stripping the dashes and lowercasing gives "ec152c", which matches the
                    // table's format for the exact ordinal compare.
                    string actual = BitConverter.ToString(sha.ComputeHash(s)).Replace("-", "").ToLowerInvariant();
                    if (!string.Equals(actual, kv.Value, StringComparison.Ordinal)) throw new InvalidDataException("Hash de recurso divergente.");
                }
            }
        }
    }

    [STAThread]
    private static int Main(string[] args) {
        // Only the single exact argument "--self-test" starts verification. Any other argument, or
        // any extra argument, falls through to the notice.
        if (args.Length == 1 && string.Equals(args[0], "--self-test", StringComparison.Ordinal)) {
            // The bare catch maps every exception to exit code 1.
            try { VerifyResources(); Console.WriteLine("BUNDLE_VERIFIED 19 resources"); return 0; }
            catch { Console.Error.WriteLine("BUNDLE_INVALID: recursos nao confirmados; nenhuma instalacao foi executada."); return 1; }
        }
        string message = "Para instalar ou atualizar Login BRIVIREN, execute o script oficial como Administrador. No ZIP, use INICIAR-INSTALACAO.cmd. O script verifica Windows 64 bits, conta original, identidade, cadastro e sessoes antes de atualizar. Este EXE nao instala sozinho e nao alterou o computador.";
        Console.Error.WriteLine(message);
        // The dialog appears only with no arguments in an interactive session, so scripted
        // launches get stderr alone.
        if (args.Length == 0 && Environment.UserInteractive) MessageBox.Show(message, "Acesso Remoto Inteligente - Login BRIVIREN", MessageBoxButtons.OK, MessageBoxIcon.Information);
        return 3;
    }
}
