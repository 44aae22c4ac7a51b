// The world's things a run spawns (creatures, a tree and a rock, tools, weapons, armour, food, mead, a boat, a cart,
// portals, a door, a dungeon entrance), the recipes that repair the gear, and where the camera looks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JarvisCompanion.Exemplo
{
    public sealed partial class Mundo
    {
        private readonly List<Recipe> _receitas = new List<Recipe>();

        private void CriarCoisas()
        {
            // Creatures: two monsters with their weapon in hand, an animal that can be tamed.
            Bicho("Greydwarf", "$enemy_greydwarf", Character.Faction.ForestMonsters, 30f, 15f, typeof(Humanoid), typeof(MonsterAI))
                .m_rightItem = Golpe(new HitData.DamageTypes { m_slash = 15f }, 1.5f);
            Bicho("Troll", "$enemy_troll", Character.Faction.ForestMonsters, 600f, 6f, typeof(Humanoid), typeof(MonsterAI))
                .m_rightItem = Golpe(new HitData.DamageTypes { m_blunt = 150f }, 2.5f);
            Bicho("Boar", "$enemy_boar", Character.Faction.AnimalsVeg, 20f, 10f, typeof(Character), typeof(AnimalAI), typeof(Tameable));

            // A beech falls into a log, the log breaks into wood; a rock breaks into stone.
            GameObject tronco = Coisa("Beech_log", "static_solid", new Vector3(0.6f, 0.6f, 5f), typeof(TreeLog));
            tronco.GetComponent<TreeLog>().m_health = 30f;
            tronco.GetComponent<TreeLog>().m_dropWhenDestroyed = Drop("Wood", 3);
            TreeBase arvore = Coisa("Beech", "static_solid", new Vector3(0.8f, 10f, 0.8f), typeof(TreeBase)).GetComponent<TreeBase>();
            arvore.m_health = 40f;
            arvore.m_logPrefab = tronco;
            MineRock5 pedra = Coisa("Rock", "static_solid", new Vector3(2f, 1.5f, 2f), typeof(MineRock5)).GetComponent<MineRock5>();
            pedra.m_health = 40f;
            pedra.m_dropItems = Drop("Stone", 3);

            // Gear the workbench makes and repairs, food and a healing mead.
            Equipamento("AxeStone", "$item_axe_stone", ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Axes,
                new HitData.DamageTypes { m_slash = 10f, m_chop = 20f });
            Equipamento("PickaxeAntler", "$item_pickaxe_antler", ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.None,
                new HitData.DamageTypes { m_pickaxe = 20f });
            Equipamento("Club", "$item_club", ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Clubs,
                new HitData.DamageTypes { m_blunt = 12f });
            Equipamento("ArmorLeatherChest", "$item_chest_leather", ItemDrop.ItemData.ItemType.Chest, Skills.SkillType.None, default).m_armor = 6f;
            var carne = Item("CookedMeat", "$item_boar_meat_cooked", ItemDrop.ItemData.ItemType.Consumable, 1f, 20);
            carne.m_food = 30f;
            carne.m_foodStamina = 10f;
            carne.m_foodRegen = 2f;
            carne.m_foodBurnTime = 1200f;
            var cura = ScriptableObject.CreateInstance<SE_Stats>();
            cura.name = "Potion_health_minor";
            cura.m_category = "healthpotion";
            cura.m_ttl = 10f;
            cura.m_healthOverTime = 50f;
            Item("MeadHealthMinor", "$item_mead_hp_minor", ItemDrop.ItemData.ItemType.Consumable, 1f, 10).m_consumeStatusEffect = cura;

            // A boat with two benches, a cart with its hitch, a portal, a door, a dungeon entrance with its way out far above.
            GameObject barco = Coisa("Karve", "vehicle", new Vector3(2.5f, 1f, 7f), typeof(Ship));
            foreach (float z in new[] { -1.5f, 1.5f })
                Filho(barco, "Chair", new Vector3(0f, 0.8f, z)).AddComponent<Chair>().m_inShip = true;
            foreach (Chair c in barco.GetComponentsInChildren<Chair>(true)) c.m_attachPoint = c.transform;
            BoxCollider bordo = barco.AddComponent<BoxCollider>();
            bordo.isTrigger = true;
            bordo.size = new Vector3(2.5f, 2f, 7f);
            Vagon carroca = Coisa("Cart", "vehicle", new Vector3(1.6f, 1.2f, 2.4f), typeof(Vagon)).GetComponent<Vagon>();
            carroca.m_attachPoint = Filho(carroca.gameObject, "AttachPoint", new Vector3(0f, 0.8f, 2f)).transform;
            carroca.m_attachOffset = new Vector3(0f, 0.8f, 0f);
            Coisa("portal_wood", "piece", new Vector3(2f, 3f, 0.5f), typeof(Piece), typeof(TeleportWorld));
            Coisa("wood_door", "piece", new Vector3(2f, 2.5f, 0.3f), typeof(Piece), typeof(Door));
            GameObject cripta = Coisa("Crypt", "static_solid", new Vector3(3f, 3f, 1f), typeof(Teleport));
            GameObject saida = Filho(cripta, "Exit", new Vector3(0f, 5000f, 0f));
            saida.layer = LayerMask.NameToLayer("terrain");
            saida.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
            saida.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
            saida.AddComponent<Teleport>().m_targetPoint = cripta.GetComponent<Teleport>();
            cripta.GetComponent<Teleport>().m_targetPoint = saida.GetComponent<Teleport>();
        }

        private Humanoid Bicho(string nome, string nomeJogo, Character.Faction lado, float vida, float visao, params Type[] tipos)
        {
            GameObject g = Prefab(nome, "character", typeof(CapsuleCollider), typeof(Rigidbody));
            foreach (Type t in tipos) g.AddComponent(t);
            Character c = g.GetComponent<Character>();
            c.m_name = nomeJogo;
            c.m_faction = lado;
            c.SetMaxHealth(vida);
            c.SetHealth(vida);
            g.GetComponent<BaseAI>().m_viewRange = visao;
            return c as Humanoid;
        }

        // A creature's own attack, held as its weapon.
        private static ItemDrop.ItemData Golpe(HitData.DamageTypes dano, float alcance) => new ItemDrop.ItemData
        {
            m_shared = { m_name = "attack", m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon, m_damages = dano, m_attack = { m_attackRange = alcance } },
        };

        // A prefab standing on the ground, with a box collider of that size.
        private GameObject Coisa(string nome, string camada, Vector3 tamanho, params Type[] tipos)
        {
            GameObject g = Prefab(nome, camada, typeof(BoxCollider));
            g.GetComponent<BoxCollider>().size = tamanho;
            g.GetComponent<BoxCollider>().center = new Vector3(0f, tamanho.y * 0.5f, 0f);
            foreach (Type t in tipos) g.AddComponent(t);
            return g;
        }

        private static GameObject Filho(GameObject pai, string nome, Vector3 onde)
        {
            var g = new GameObject(nome);
            g.transform.SetParent(pai.transform, false);
            g.transform.localPosition = onde;
            return g;
        }

        private DropTable Drop(string item, int n) =>
            new DropTable { m_drops = { new DropTable.DropData { m_item = _prefabs[item], m_stackMin = n, m_stackMax = n } } };

        private ItemDrop.ItemData.SharedData Equipamento(string nome, string nomeJogo, ItemDrop.ItemData.ItemType tipo, Skills.SkillType habilidade, HitData.DamageTypes dano)
        {
            var s = Item(nome, nomeJogo, tipo, 2f, 1);
            s.m_skillType = habilidade;
            s.m_damages = dano;
            s.m_useDurability = true;
            var r = ScriptableObject.CreateInstance<Recipe>();
            r.m_item = _prefabs[nome].GetComponent<ItemDrop>();
            r.m_craftingStation = _prefabs["piece_workbench"].GetComponent<CraftingStation>();
            _receitas.Add(r);
            return s;
        }

        /// <summary>"kill <name>": the nearest creature of that name takes a deadly blow from the world (no attacker).</summary>
        private void Matar(string nome)
        {
            Character alvo = MaisPerto(nome);
            if (alvo) alvo.Damage(new HitData { m_damage = { m_blunt = 1e6f } });
            StandInLoop.Step(Passo);
        }

        // The creature nearest the player whose name begins so (and that passes the filter), or null.
        private Character MaisPerto(string nome, Func<Character, bool> filtro = null) =>
            Character.GetAllCharacters().Where(c => c.name.StartsWith(nome, StringComparison.OrdinalIgnoreCase) && (filtro == null || filtro(c)))
                .OrderBy(Dist).FirstOrDefault();

        private float Dist(Component c) => Vector3.Distance(c.transform.position, Jogador.transform.position);

        // The camera (in the player's eye) turns to what the player looks at, to the sky when at nothing.
        private void Mirar(GameObject alvo)
        {
            Transform cam = GameCamera.instance.transform;
            Collider c = alvo ? alvo.GetComponentInChildren<Collider>() : null;
            Vector3 ponto = c ? c.bounds.center : alvo ? alvo.transform.position : cam.position + Jogador.transform.forward + Vector3.up * 3f;
            cam.rotation = Quaternion.LookRotation(ponto - cam.position);
        }
    }
}
