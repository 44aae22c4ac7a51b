using System;
using System.IO;
using JarvisCompanion.Exemplo;
using UnityEngine;

// The world tests share the game's statics (the plug-in, the scene, Tr's language): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace JarvisCompanion.Tests
{
    /// <summary>A fresh world of the example per test, with what the game printed since it began.</summary>
    public abstract class Jogo : IDisposable
    {
        private readonly TextWriter _antes = System.Console.Out;
        private readonly StringWriter _saida = new StringWriter();
        protected readonly string Pasta = Path.Combine(Path.GetTempPath(), "jarvis-testes", Guid.NewGuid().ToString("N"));
        protected Mundo M;

        protected Jogo(bool criar = true)
        {
            System.Console.SetOut(_saida);
            // The world loads at least 400 s after the last test's, at a whole 500 s of the clock: the mod's timers from before
            // have run out, and each test finds the clock alike wherever it runs in the order.
            StandInLoop.Run((Mathf.Floor((Time.time + 400f) / 500f) + 1f) * 500f - Time.time, 1f);
            if (criar) M = Mundo.Criar(Pasta);
        }

        /// <summary>Plays the lines (as the example reads them) and gives back what they printed.</summary>
        protected string Rodar(params string[] linhas)
        {
            int inicio = _saida.GetStringBuilder().Length;
            foreach (string l in linhas) M.Linha(l);
            return _saida.ToString().Substring(inicio);
        }

        protected string Tudo => _saida.ToString();

        protected static float Dist(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

        /// <summary>n of that item, as the game makes one from its prefab.</summary>
        protected static ItemDrop.ItemData Item(string prefab, int n = 1)
        {
            GameObject go = ObjectDB.instance.GetItemPrefab(prefab);
            ItemDrop.ItemData dado = go.GetComponent<ItemDrop>().m_itemData.Clone();
            dado.m_dropPrefab = go;
            dado.m_stack = n;
            return dado;
        }

        public void Dispose()
        {
            System.Console.SetOut(_antes);
            StandInLoop.Reset();
        }
    }
}
