// The world's events a run sets as the game would (the weather, the biome where the player stands, a raid on the base) and
// the prefabs of the home and the events: a chair, a fire, a roof, a boss with its defeat key, a rare find.
using System;
using UnityEngine;

namespace JarvisCompanion.Exemplo
{
    public sealed partial class Mundo
    {
        /// <summary>"weather rain|clear"; "biome <Biome>" where the player stands; "raid <x> <z>": a raid starts there with one of
        /// its monsters, "raid off" ends it.</summary>
        private void Evento(string[] p)
        {
            switch (p[0].ToLowerInvariant())
            {
                case "weather": EnvMan.instance.SetForceEnvironment(p[1] == "rain" ? "Rain" : ""); break;
                case "biome": Jogador.m_currentBiome = (Heightmap.Biome)Enum.Parse(typeof(Heightmap.Biome), p[1], true); break;
                case "raid" when p[1] == "off": RandEventSystem.instance.ResetRandomEvent(); break;
                case "raid":
                    var onde = new Vector3(Num(p, 1, 0f), 0f, Num(p, 2, 0f));
                    RandEventSystem.instance.SetRandomEventByName("army_theelder", onde);
                    Criar("Greydwarf", onde);
                    break;
            }
            StandInLoop.Step(Passo);
        }

        private void CriarCoisasDeEventos()
        {
            // A chair with its seat, a burning fire, a roof on posts 3 m up (8 x 8 m) to stand under.
            GameObject cadeira = Coisa("piece_chair", "piece", new Vector3(0.8f, 1f, 0.8f), typeof(Piece), typeof(Chair));
            cadeira.GetComponent<Chair>().m_attachPoint = Filho(cadeira, "AttachPoint", new Vector3(0f, 0.5f, 0f)).transform;
            Coisa("fire_pit", "piece", new Vector3(1.5f, 0.5f, 1.5f), typeof(Piece), typeof(Fireplace));
            Coisa("wood_roof", "piece", new Vector3(8f, 0.3f, 8f), typeof(Piece)).GetComponent<BoxCollider>().center = new Vector3(0f, 3f, 0f);

            // A boss whose death marks the world, and a rare find.
            Humanoid chefe = Bicho("Eikthyr", "$enemy_eikthyr", Character.Faction.Boss, 500f, 20f, typeof(Humanoid), typeof(MonsterAI));
            chefe.m_boss = true;
            chefe.m_defeatSetGlobalKey = "defeated_eikthyr";
            chefe.m_rightItem = Golpe(new HitData.DamageTypes { m_blunt = 20f }, 2f);
            Item("Ruby", "$item_ruby", ItemDrop.ItemData.ItemType.Material, 0.1f, 20);
        }
    }
}
