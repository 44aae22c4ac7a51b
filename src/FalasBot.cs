using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using UnityEngine;

namespace JarvisCompanion;

// --- As falas do bot, carregadas de um arquivo de texto. ---
// O mod cria o arquivo de falas em BepInEx/config na primeira vez, um por língua,
// e dá pra sobrescrever o texto que quiser. Fala que faltar no arquivo vem do
// texto padrão. {dono} no texto vira o nome do chefe. O arquivo é relido se mudar.
internal static class FalasBot
{
    public static string Caminho
    {
        // Uses _lingua as last set by Pegar, so it names the file for the language of the most
        // recent read.
        get { return Path.Combine(Paths.ConfigPath, "JarvisCompanion.falas" + JarvisCompanion.Core.Tr.Sufixo(_lingua) + ".txt"); }
    }

    private static JarvisCompanion.Core.Falas _falas;
    private static DateTime _lidoEm;
    // Mudanças no arquivo são checadas no máximo a cada 5 s.
    private static float _proximaChecagem;
    private static JarvisCompanion.Core.Tr.Lingua _lingua;

    private static JarvisCompanion.Core.Falas Pegar()
    {
        JarvisCompanion.Core.Tr.Lingua agora = JarvisCompanion.Core.Tr.Atual;
        if (agora != _lingua)
        {
            _lingua = agora;
            _falas = null; // o arquivo de cada lingua é outro
        }
        if (_falas != null && Time.realtimeSinceStartup < _proximaChecagem)
        {
            return _falas;
        }
        string padrao = FalasPadrao.De(_lingua);
        // This is set before the read, so a failing read is also retried at most every 5 s.
        _proximaChecagem = Time.realtimeSinceStartup + 5f;
        try
        {
            string arquivo = Caminho;
            if (!File.Exists(arquivo))
            {
                // The file is written only when it is missing, so an edited file is never
                // overwritten.
                File.WriteAllText(arquivo, padrao);
            }
            DateTime momento = File.GetLastWriteTimeUtc(arquivo);
            // The file is parsed again only when its write time has changed.
            if (_falas != null && momento == _lidoEm)
            {
                return _falas;
            }
            JarvisCompanion.Core.Falas lidas = JarvisCompanion.Core.Falas.DeTexto(File.ReadAllText(arquivo));
            // Falas novas que o arquivo ainda não tem (atualização do mod) entram pelo padrão.
            lidas.Juntar(padrao, false);
            _falas = lidas;
            _lidoEm = momento;
            Plugin.Log.LogInfo("Falas do bot carregadas de " + arquivo + ".");
        }
        catch (Exception e)
        {
            // On failure the lines already loaded stay in use. Defaults are used only if nothing
            // has been loaded yet.
            if (_falas == null)
            {
                Plugin.Log.LogWarning("Não consegui ler o arquivo de falas (uso as padrão): " + e.Message);
                _falas = JarvisCompanion.Core.Falas.DeTexto(padrao);
            }
        }
        return _falas;
    }

    public static bool Tem(string secao)
    {
        return Pegar().Tem(secao);
    }

    public static string Texto(string secao, params (string Chave, string Valor)[] trocas)
    {
        Player dono = Player.m_localPlayer;
        (string, string)[] todas = new (string, string)[trocas.Length + 1];
        trocas.CopyTo(todas, 0);
        // {dono} is always supplied, after the caller's pairs. Without a local player it becomes
        // Tr.T("chefe").
        todas[trocas.Length] = ("dono", dono ? dono.GetPlayerName() : JarvisCompanion.Core.Tr.T("chefe"));
        return Pegar().Sortear(secao, (int n) => UnityEngine.Random.Range(0, n), todas);
    }

    public static bool Falar(BotBody corpo, string secao, float segundos = 7f, params (string, string)[] trocas)
    {
        if (corpo == null)
        {
            return false;
        }
        string texto = Texto(secao, trocas);
        // A missing or empty line makes the bot say nothing and returns false.
        if (string.IsNullOrEmpty(texto))
        {
            return false;
        }
        corpo.Falar(texto, segundos, true);
        return true;
    }
}
