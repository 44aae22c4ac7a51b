namespace JarvisCompanion
{
    // The default falas file per language: written to BepInEx/config when missing, and the
    // source of any section the user's file lacks. Format: see Core/Falas.cs. The texts start at
    // column 0 so the written file carries no indentation.
    internal static class FalasPadrao
    {
        /// <summary>
        /// Any language other than En or Es, including values outside the enum, gets the Portuguese
        /// text.
        /// </summary>
        public static string De(Core.Tr.Lingua l) => l switch
        {
            Core.Tr.Lingua.En => En,
            Core.Tr.Lingua.Es => Es,
            _ => Pt,
        };

        /// <summary>
        /// Raw string literal. The closing quotes sit at column 0, so no indentation is stripped.
        /// Indenting them would require every content line to carry that same indentation. Quotes,
        /// backslashes and braces are literal here, and since there is no $ prefix, {dono} and the
        /// other placeholders stay plain text. The value starts with the first # line and ends
        /// after the last phrase, with no trailing newline. The # lines at the top are the
        /// user-facing format description. Each section is a bracketed name followed by one phrase
        /// per line. Lines starting with # are comments, and a # line under a section lists the
        /// extra placeholders it uses. Section names such as bioma_Meadows or dica_Troll keep their
        /// English suffix in every language.
        /// </summary>
        private const string Pt = """
# Falas do bot (JarvisCompanion). Pode editar à vontade: o mod relê o arquivo quando ele muda.
# [secao] abre uma seção; cada linha embaixo é uma frase, sorteada na hora (sem repetir as últimas).
# Linhas com # são comentários. {dono} vira o nome do seu personagem; outras {palavras} vêm indicadas na seção.
# Seção apagada volta do padrão; seção vazia (só o cabeçalho) deixa o bot calado nela.
# Apague o arquivo para recriar tudo do padrão.

[treino_comeca]
Bora treinar, {dono}! Só de brincadeira, ninguém sai machucado.
Em guarda! Quero ver esse escudo levantado.
Treino não vale nada, mas o orgulho tá em jogo!

[treino_ganhou]
Ganhei! Quer revanche, {dono}?
Vitória do bot! Treina esse bloqueio aí.
Fácil, fácil. Mas foi bonito o esforço.

[treino_perdeu]
Tá bom, você ganhou. Dessa vez!
Perdi... mas eu tava pegando leve, {dono}.
Boa, {dono}! Me deu uma surra honesta.

[treino_acabou]
Fim do treino. Empate técnico, vai.
Acabou o treino! Depois a gente continua.
Chega de treino, bora trabalhar.

[saudacao_sumiu]
# {dias} = dias fora
{dono}! Sumiu {dias} dias, achei que tinha me trocado por um lobo.
{dias} dias sem notícia! Até a grama cresceu aqui.
Voltou! Foram {dias} dias, {dono}. Os bichos sentiram sua falta. Eu também.

[saudacao_voltou_rapido]
Já de volta? Nem deu tempo de sentir falta.
Oi de novo, {dono}! Esqueceu alguma coisa?

[saudacao_manha]
Bom dia, {dono}! Bora pro café de carne assada?
Bom dia! Dia perfeito pra derrubar umas árvores.
Acordou cedo, hein, {dono}? Bora!

[saudacao_tarde]
Boa tarde, {dono}! Chegou bem na hora.
Boa tarde! Tô pronto pra aventura.

[saudacao_noite]
Boa noite, {dono}! Jogatina noturna? Adoro.
Boa noite! Vou na frente espantando os bichos.

[saudacao_madrugada]
De madrugada, {dono}? Você não dorme não?
Madrugada é hora de viking ou de coruja, hein.
Shh, fala baixo que os trolls tão dormindo.

[noite]
Escureceu. Fica perto de mim, {dono}.
Anoiteceu! Uma cama e uma fogueira cairiam bem.
Noite chegou, e os bichos ficam mais bravos.

[dia]
Amanheceu! Sobrevivemos a mais uma noite.
Olha o sol aí! Bom dia, {dono}.
Clareou. Agora dá pra ver quem quer nos comer.

[caverna]
Tá escuro aqui... bota a tocha na frente.
Lugar fechado, hein? Fica esperto com o que mora aqui.
Cheiro de mofo e tesouro. Bora explorar!

[chuva]
Começou a chover. Molhado, o fôlego volta mais devagar.
Chuva! Perfeito pra ficar perto de uma fogueira.
Ih, choveu. Cadê meu guarda-chuva viking?

# bioma_*: primeira vez no bioma na sessão. dica_*: uma vez por save, no lugar dela.
[bioma_Meadows]
Campina! Cheirinho de casa.
De volta aos campos. Aqui até os javalis são simpáticos.

[bioma_BlackForest]
Floresta Negra. Olho aberto pros trolls!
Floresta Negra: cobre, estanho e muito greydwarf chato.

[bioma_Swamp]
Pântano... que fedor! Cuidado com o veneno.
Pântano de novo. Pisa no seco, que tem sanguessuga na água.

[bioma_Mountain]
Montanha! Tá frio, agasalha aí, {dono}.
Brrr! Montanha. Cuidado com os lobos.

[bioma_Plains]
Planícies! Cuidado com os mosquitões.
Campos dourados e fulings mal-humorados. Que lindo.

[bioma_Ocean]
Mar aberto! Fica de olho nas serpentes.
Água pra todo lado. Espero que você saiba nadar, {dono}.

[bioma_Mistlands]
Névoa... não enxergo um palmo na frente do nariz.
Terras Nebulosas. Acende a luz e fica junto.

[bioma_AshLands]
Terras de Cinzas! Isso aqui é quente que nem forno.
Cinzas e lava. Pisa onde eu pisar, {dono}.

[bioma_DeepNorth]
Extremo Norte! Meus dedos tão virando picolé.
Gelo até onde a vista alcança. Brrr.

[dica_Meadows]
Dica: come três comidas diferentes, cada uma soma vida e fôlego. E dorme numa cama com teto e fogueira perto.
Dica: junta pedra, madeira e frutinhas. Javali e cervo dão carne e couro pra primeira armadura.

[dica_BlackForest]
Dica: aqui tem cobre e estanho, mas só sai com picareta. O chifre do Eikthyr vira uma.
Dica: greydwarf vem em bando. Monta bancada e fogueira antes de escurecer, e troll se enfrenta de longe.

[dica_Swamp]
Dica: aqui tem veneno pra todo lado. Hidromel de resistência a veneno ajuda, e fica longe da água funda: sanguessuga.
Dica: o ferro fica nas criptas afundadas, e a chave delas sai do Ancião. Maça quebra esqueleto fácil.

[dica_Mountain]
Dica: sem proteção contra frio você congela aqui. Hidromel de resistência ao gelo ou capa de pele de lobo.
Dica: a prata fica enterrada, e o Wishbone do Bonemass apita quando ela tá perto. Cuidado com lobos à noite.

[dica_Plains]
Dica: o mosquitão mata rápido quem tá sem armadura boa. Escudo erguido e um golpe só derruba ele.
Dica: fulings andam em grupo e guardam metal negro nas aldeias. Lox só briga se você mexer com ele.

[dica_Ocean]
Dica: evita navegar em tempestade, que é quando as serpentes aparecem. Água rasa é porto seguro.
Dica: vento a favor na vela e nada de cair na água: nadar come o fôlego rapidinho.

[dica_Mistlands]
Dica: leva uma Wisplight pra abrir a névoa. Sem ela os seekers te acham antes de você ver eles.
Dica: aqui é só penhasco. Capa de penas evita o dano de queda, e carrapato grudado se mata logo.

[dica_AshLands]
Dica: lava mata num instante. Hidromel de resistência a fogo e olho em cada passo.
Dica: os mortos carbonizados vêm em bando e tem arqueiro no meio. Chegou? Monta um portal num canto seguro.

[dica_DeepNorth]
Dica: frio extremo. Resistência ao gelo não é opcional, e leva comida de sobra.
Dica: aqui quase não tem o que pegar. Fogueira, roupa quente e um portal pra voltar.

[dica_Troll]
Dica: troll é lento mas bate muito forte. Rola pro lado no golpe dele e vai de flecha ou lança.
Dica: nunca fica na frente do troll. E o couro dele vira armadura boa pra andar agachado.

[dica_Draugr]
Dica: draugr vem de machado ou de arco. Pega os arqueiros primeiro e segura o resto no escudo.
Dica: draugr anda em bando perto das ruínas. Luta de costas pra parede e não deixa te cercar.

[dica_Blob]
Dica: gosma solta veneno. Mata de longe com flecha ou toma resistência a veneno antes.
Dica: acerta a gosma e sai de perto, não fica parado na nuvem verde.

[dica_Wraith]
Dica: espectro aparece de noite no pântano e bate forte. Se der, espera o dia dentro de casa.
Dica: espectro é rápido e não desiste. Em vez de fugir, segura no escudo e revida.

[dica_Deathsquito]
Dica: mosquitão mata rápido mas morre com um golpe. Ergue o escudo e revida na hora.
Dica: mosquitão zunindo? Não corre, que ele alcança. Para, defende e acerta.

[dica_Fenring]
Dica: fenring pula de longe, de noite, na montanha. Escudo erguido e golpe quando ele cair.
Dica: fenring é rápido demais pra fugir a pé. Encosta numa pedra e luta.

[dica_Hatchling]
Dica: o dragãozinho cospe gelo lá de cima. Arco nele, e bloqueia os espinhos com o escudo.
Dica: os tiros de gelo do dragãozinho congelam. Resistência ao frio ajuda muito.

[dica_Goblin]
Dica: fuling vem em grupo. Mata o xamã primeiro, ele protege os outros com escudo mágico.
Dica: o fuling grandão bate muito forte. Desvia, e se vier muita gente, recua.

[dica_Lox]
Dica: lox é manso se ninguém mexer com ele. Irritado, esmaga. Dá pra domar com cevada ou linho.
Dica: quer carne de lox? Vai de arco e mantém distância, de perto ele pisa forte.

[dica_Serpent]
Dica: serpente marinha gosta de tempestade. Foge pra água rasa ou enfrenta com flecha e arpão.
Dica: serpente atacando? Vela cheia e rumo pra terra. A carne dela vira um ensopado ótimo.

[dica_Abomination]
Dica: aquele monte de raiz no pântano pode ser uma abominação. É lenta: desvia e bate por trás.
Dica: abominação bate forte e alcança longe. Luta em terra firme, onde dá pra rolar pros lados.

[perigo]
# {bicho} = nome do bicho
Cuidado, {dono}! {bicho} forte ali.
Olho vivo: {bicho}! Esse não é de brincadeira.
{bicho} à vista. Melhor ir com calma.

[perigo_estrelas]
# {bicho} = nome do bicho, {estrelas} = quantas estrelas
{bicho} com {estrelas} estrela(s)! Isso é encrenca, {dono}.
Olha as estrelas: {bicho} nível {estrelas}! Vai com tudo ou vai embora.
Cuidado! {bicho} de {estrelas} estrela(s) bate bem mais forte.

[perigo_chefe]
# {bicho} = nome do chefe
Chefe à vista: {bicho}! Comeu bem, {dono}?
{bicho}! Tá preparado pra isso? Eu tô... acho.

[chefe_morto]
Chefe derrotado! Que dupla, {dono}!
Vitória! Leva o troféu pras pedras sagradas.
Derrubamos o chefe! Os deuses estão de olho na gente.

[vida_baixa_sem_pocao]
Tô mal e sem poção nenhuma! Me dá um hidromel, {dono}?
Socorro, tô apanhando e não tenho nada pra curar!
Vida baixa e mochila sem cura. Péssima combinação.

[dono_sem_comida]
{dono}, você tá de barriga vazia! Come alguma coisa antes de brigar.
Sem comida não dá, chefe. Come pelo menos umas frutinhas.
Barriga vazia é pouca vida e pouco fôlego. Come aí, {dono}!

[dono_item_quebrando]
# {item} = o item quase quebrado
{dono}, {item} tá quase quebrando! Passa na bancada.
Olha {item}: tá por um fio. Conserta antes que quebre.

[deu_hidromel]
# {item} = o que o bot te deu
Toma, {dono}! {item} pra você, bebe que passa.
Segura: {item}! Não morre não, hein.

[ataque_base]
Tão atacando a base, {dono}!
Invasão! Bora defender nossa casa!
Ouviu isso? A base tá sendo atacada!

[ataque_base_casa]
Ataque aqui na base! Deixa comigo, {dono}!
Vieram mexer com a casa errada! Pra cima!
Invasão! Eu seguro aqui, vem ajudar!

[ataque_acabou]
Acabou o ataque. A casa tá de pé!
Pronto, expulsamos todo mundo. Bora consertar as paredes.
Ufa, passou. Alguém viu meu martelo?

[comida_favorita_comeu]
# {comida} = a comida favorita do bot
Ei! Comendo {comida} sem mim?
{comida}?! Minha favorita! Guarda um pedaço pra mim, {dono}.
Que cheirinho de {comida}... tô com inveja.

[comida_favorita_ganhou]
# {comida} = a comida favorita do bot
{comida}! Você lembrou da minha favorita! Valeu, {dono}!
Eba, {comida}! Você é o melhor chefe do mundo.

[coisa_boa]
# {item} = o que foi achado
Opa, {item}! Isso vale ouro.
{item}! Hoje é nosso dia de sorte.
Achamos {item}! Guarda bem guardado.

[ia_lembrete]
Sabia que eu posso conversar de verdade? Liga minha IA: /bot ia
{dono}, tô cheio de ideia e sem cérebro pra falar. /bot ia resolve!
Quer papo, dica e piada? /bot ia, é grátis.

[ia_sem_ia]
Sem a IA eu só sei resmungar. /bot ia!
Hmm... cérebro desligado. Tenta /bot ia.

[ia_pensando]
Hmm, deixa eu pensar...
Peraí, tô consultando os deuses...
Boa pergunta. Um segundo...

[musica_casa]
Acho que tá na hora de uma musiquinha.
Silêncio demais aqui. Vou tocar uma.

[papo_sentado]
# {mortes} = bichos derrotados hoje, {arvores} = árvores derrubadas hoje
Placar do dia: bichos {mortes}, árvores {arvores}. Nada mal, {dono}.
Sabe o que é bom? Sentar depois de um dia de trabalho.
Essa cadeira é melhor que o trono do Odin, aposto.

[pose]
Pera, deixa eu pegar meu melhor ângulo!
Sorria, {dono}! Essa vai pro mural.
Posando! Capricha na foto.

[carinho]
Quem é o bichinho mais lindo? É você!
Carinho pro nosso amigo. Bom garoto!

[perto]
Colado em você, {dono}! Igual carrapato.
Fico grudado. Não pisa no meu pé.

[longe]
Beleza, fico mais atrás. Não me acerta com flecha!
Vou de longe, de olho em tudo.

[normal]
Distância normal. Nem grudado nem sumido.
Tudo como antes, {dono}.
""";

        /// <summary>
        /// English set. It has the same sections in the same order, with the same bracketed names
        /// and placeholders as Pt; only the phrases and the # lines are translated. Section names
        /// and {placeholders} are shared by all three texts, so they must stay unchanged when a
        /// translation is edited. Placeholders may move within a phrase, as in perigo_estrelas,
        /// because they are matched by name.
        /// </summary>
        private const string En = """
# Bot lines (JarvisCompanion). Edit freely: the mod reloads this file when it changes.
# [section] starts a section; each line below it is one phrase, picked at random (not repeating the last ones).
# Lines starting with # are comments. {dono} becomes your character's name; other {words} are noted in their section.
# A deleted section comes back from the defaults; an empty section (header only) keeps the bot quiet there.
# Delete this file to get all the defaults back.

[treino_comeca]
Let's train, {dono}! Just for fun, nobody gets hurt.
En garde! Let's see that shield up.
Nothing's at stake but our pride!

[treino_ganhou]
I win! Want a rematch, {dono}?
Bot wins! Work on that block.
Easy peasy. Nice effort, though.

[treino_perdeu]
Fine, you win. This time!
I lost... but I was going easy on you, {dono}.
Well played, {dono}! That was an honest beating.

[treino_acabou]
Training's over. Let's call it a draw.
That's it for training! We'll pick it up later.
Enough practice, back to work.

[saudacao_sumiu]
# {dias} = days away
{dono}! Gone for {dias} days, I thought you'd swapped me for a wolf.
{dias} days without a word! Even the grass grew.
You're back! {dias} days, {dono}. The monsters missed you. So did I.

[saudacao_voltou_rapido]
Back already? I didn't even get to miss you.
Hi again, {dono}! Forgot something?

[saudacao_manha]
Good morning, {dono}! Cooked meat for breakfast?
Morning! Perfect day to chop some trees.
Up early, huh, {dono}? Let's go!

[saudacao_tarde]
Good afternoon, {dono}! Right on time.
Good afternoon! Ready for adventure.

[saudacao_noite]
Good evening, {dono}! Late-night session? Love it.
Evening! I'll go ahead and scare off the critters.

[saudacao_madrugada]
At this hour, {dono}? Don't you ever sleep?
The small hours are for vikings and owls, huh.
Shh, keep it down, the trolls are sleeping.

[noite]
It's getting dark. Stay close, {dono}.
Night's here! A bed and a fire would be nice.
Nightfall, and the monsters get meaner.

[dia]
Sunrise! We survived another night.
There's the sun! Good morning, {dono}.
Daylight. Now we can see who wants to eat us.

[caverna]
It's dark in here... torch first.
Indoors, huh? Watch out for whatever lives here.
Smells like mould and treasure. Let's explore!

[chuva]
It's raining. Wet means slower stamina.
Rain! Perfect weather to sit by a fire.
Ugh, rain. Where's my viking umbrella?

# bioma_*: first visit to a biome each session. dica_*: once per save, in its place.
[bioma_Meadows]
Meadows! Smells like home.
Back in the fields. Even the boars are friendly here.

[bioma_BlackForest]
Black Forest. Keep an eye out for trolls!
Black Forest: copper, tin and lots of annoying greydwarfs.

[bioma_Swamp]
Swamp... what a stink! Watch out for poison.
Swamp again. Stay on dry ground, there are leeches in the water.

[bioma_Mountain]
Mountains! It's cold, wrap up, {dono}.
Brrr! Mountains. Watch out for wolves.

[bioma_Plains]
Plains! Watch out for the giant mosquitoes.
Golden fields and grumpy fulings. Lovely.

[bioma_Ocean]
Open sea! Keep an eye out for serpents.
Water everywhere. I hope you can swim, {dono}.

[bioma_Mistlands]
Mist... I can't see my hand in front of my face.
Mistlands. Light up and stay close.

[bioma_AshLands]
Ashlands! It's hot as an oven here.
Ash and lava. Step where I step, {dono}.

[bioma_DeepNorth]
Deep North! My fingers are turning into icicles.
Ice as far as the eye can see. Brrr.

[dica_Meadows]
Tip: eat three different foods, each one adds health and stamina. And sleep in a bed with a roof and a fire nearby.
Tip: gather stone, wood and berries. Boars and deer give meat and leather for your first armour.

[dica_BlackForest]
Tip: there's copper and tin here, but you need a pickaxe. Eikthyr's antler makes one.
Tip: greydwarfs come in packs. Set up a workbench and a fire before dark, and fight trolls from range.

[dica_Swamp]
Tip: poison everywhere here. Poison resistance mead helps, and stay out of deep water: leeches.
Tip: the iron is in the sunken crypts, and their key comes from the Elder. Maces break skeletons easily.

[dica_Mountain]
Tip: without frost protection you'll freeze here. Frost resistance mead or a wolf fur cape.
Tip: silver is buried, and Bonemass's Wishbone pings when it's close. Watch out for wolves at night.

[dica_Plains]
Tip: deathsquitos kill fast if your armour is weak. Shield up, and one hit brings them down.
Tip: fulings move in groups and keep black metal in their villages. Lox only fight if you bother them.

[dica_Ocean]
Tip: avoid sailing in storms, that's when serpents show up. Shallow water is a safe harbour.
Tip: keep the wind behind the sail and don't fall in: swimming eats stamina fast.

[dica_Mistlands]
Tip: bring a Wisplight to clear the mist. Without it, seekers find you before you see them.
Tip: it's all cliffs here. A feather cape stops fall damage, and kill a tick as soon as it latches on.

[dica_AshLands]
Tip: lava kills in an instant. Fire resistance mead and watch every step.
Tip: the charred come in packs with archers among them. As soon as you land, build a portal somewhere safe.

[dica_DeepNorth]
Tip: extreme cold. Frost resistance isn't optional, and bring extra food.
Tip: there's hardly anything to gather here. Fire, warm clothes and a portal home.

[dica_Troll]
Tip: trolls are slow but hit very hard. Roll aside when they swing and use arrows or spears.
Tip: never stand in front of a troll. And its hide makes good armour for sneaking.

[dica_Draugr]
Tip: draugr carry axes or bows. Take out the archers first and hold the rest off with your shield.
Tip: draugr roam in groups near ruins. Fight with your back to a wall and don't get surrounded.

[dica_Blob]
Tip: blobs spit poison. Kill them from range with arrows, or drink poison resistance first.
Tip: hit the blob and back off, don't stand in the green cloud.

[dica_Wraith]
Tip: wraiths show up at night in the swamp and hit hard. If you can, wait for daylight indoors.
Tip: wraiths are fast and don't give up. Instead of running, block and strike back.

[dica_Deathsquito]
Tip: deathsquitos kill fast but die in one hit. Raise your shield and strike back right away.
Tip: hear buzzing? Don't run, it's faster than you. Stop, block and hit.

[dica_Fenring]
Tip: fenrings leap from afar, at night, in the mountains. Shield up and strike when they land.
Tip: fenrings are too fast to outrun. Put your back to a rock and fight.

[dica_Hatchling]
Tip: drakes spit ice from above. Shoot them with a bow and block the shards with your shield.
Tip: drake ice freezes you. Frost resistance helps a lot.

[dica_Goblin]
Tip: fulings come in groups. Kill the shaman first, it shields the others.
Tip: the big fuling berserker hits very hard. Dodge, and if too many come, fall back.

[dica_Lox]
Tip: lox are calm if nobody bothers them. Angry, they crush. You can tame them with barley or flax.
Tip: want lox meat? Use a bow and keep your distance, up close they stomp hard.

[dica_Serpent]
Tip: sea serpents love storms. Flee to shallow water or fight them with arrows and a harpoon.
Tip: serpent attacking? Full sail and head for land. Its meat makes a great stew.

[dica_Abomination]
Tip: that pile of roots in the swamp may be an abomination. It's slow: dodge and hit it from behind.
Tip: abominations hit hard and reach far. Fight on solid ground where you can roll aside.

[perigo]
# {bicho} = creature name
Careful, {dono}! Strong {bicho} over there.
Heads up: {bicho}! That one's no joke.
{bicho} ahead. Let's take it easy.

[perigo_estrelas]
# {bicho} = creature name, {estrelas} = number of stars
{estrelas}-star {bicho}! That's trouble, {dono}.
Look at those stars: {bicho}, level {estrelas}! Go all in or go away.
Careful! A {estrelas}-star {bicho} hits a lot harder.

[perigo_chefe]
# {bicho} = boss name
Boss ahead: {bicho}! Did you eat well, {dono}?
{bicho}! Are you ready for this? I am... I think.

[chefe_morto]
Boss down! What a team, {dono}!
Victory! Take the trophy to the sacrificial stones.
We beat the boss! The gods are watching us now.

[vida_baixa_sem_pocao]
I'm hurt and out of potions! Got a mead for me, {dono}?
Help, I'm getting beaten up and have nothing to heal!
Low health and no healing in my pack. Terrible combo.

[dono_sem_comida]
{dono}, you're running on an empty stomach! Eat something before a fight.
No food, no good, boss. Have some berries at least.
Empty belly means low health and low stamina. Eat up, {dono}!

[dono_item_quebrando]
# {item} = the item about to break
{dono}, your {item} is about to break! Stop by a workbench.
Look at your {item}: hanging by a thread. Repair it before it breaks.

[deu_hidromel]
# {item} = what the bot gave you
Here, {dono}! Have a {item}, drink up.
Catch: {item}! Don't you die on me.

[ataque_base]
They're attacking the base, {dono}!
Raid! Let's defend our home!
Hear that? The base is under attack!

[ataque_base_casa]
Raid on the base! Leave it to me, {dono}!
They picked the wrong house! Get them!
Raid! I'll hold here, come help!

[ataque_acabou]
The raid is over. The house still stands!
Done, we drove them all off. Time to fix the walls.
Phew, it's over. Anyone seen my hammer?

[comida_favorita_comeu]
# {comida} = the bot's favourite food
Hey! Eating {comida} without me?
{comida}?! My favourite! Save me a bite, {dono}.
That smell of {comida}... I'm jealous.

[comida_favorita_ganhou]
# {comida} = the bot's favourite food
{comida}! You remembered my favourite! Thanks, {dono}!
Yay, {comida}! You're the best boss in the world.

[coisa_boa]
# {item} = what was found
Ooh, {item}! That's worth a fortune.
{item}! It's our lucky day.
We found {item}! Keep it safe.

[ia_lembrete]
Did you know I can really talk? Turn on my AI: /bot ia
{dono}, I'm full of ideas and have no brain to say them. /bot ia fixes that!
Want chat, tips and jokes? /bot ia, it's free.

[ia_sem_ia]
Without my AI I can only grunt. /bot ia!
Hmm... brain's switched off. Try /bot ia.

[ia_pensando]
Hmm, let me think...
Hold on, consulting the gods...
Good question. One second...

[musica_casa]
I think it's time for a little tune.
Too quiet around here. Let me play something.

[papo_sentado]
# {mortes} = creatures defeated today, {arvores} = trees chopped today
Today's score: creatures {mortes}, trees {arvores}. Not bad, {dono}.
You know what's nice? Sitting down after a day's work.
This chair beats Odin's throne, I bet.

[pose]
Wait, let me find my best angle!
Smile, {dono}! This one's going on the wall.
Posing! Make it a good one.

[carinho]
Who's the cutest critter? You are!
Some love for our friend. Good boy!

[perto]
Right next to you, {dono}! Like a tick.
Sticking close. Don't step on my feet.

[longe]
Okay, I'll hang back. Don't shoot me with an arrow!
I'll keep my distance and watch everything.

[normal]
Normal distance. Not too close, not too far.
Back to how it was, {dono}.
""";

        /// <summary>
        /// Spanish set. Like En, it keeps the Portuguese section names, such as [treino_comeca],
        /// and the placeholders {dono}, {bicho}, {item} and the rest exactly as in Pt; only the
        /// phrases and the # lines are translated.
        /// </summary>
        private const string Es = """
# Frases del bot (JarvisCompanion). Edítalas a gusto: el mod relee el archivo cuando cambia.
# [seccion] abre una sección; cada línea debajo es una frase, elegida al azar (sin repetir las últimas).
# Las líneas con # son comentarios. {dono} se cambia por el nombre de tu personaje; otras {palabras} se indican en su sección.
# Una sección borrada vuelve de las predeterminadas; una sección vacía (solo el encabezado) deja al bot callado en ella.
# Borra el archivo para recuperar todas las predeterminadas.

[treino_comeca]
¡A entrenar, {dono}! Solo de broma, nadie sale herido.
¡En guardia! Quiero ver ese escudo arriba.
No nos jugamos nada, ¡solo el orgullo!

[treino_ganhou]
¡Gané! ¿Quieres la revancha, {dono}?
¡Victoria del bot! Practica ese bloqueo.
Pan comido. Pero buen intento.

[treino_perdeu]
Vale, ganaste. ¡Esta vez!
Perdí... pero iba suave contigo, {dono}.
¡Bien jugado, {dono}! Me diste una paliza honesta.

[treino_acabou]
Fin del entrenamiento. Empate técnico, venga.
¡Se acabó el entrenamiento! Luego seguimos.
Basta de práctica, a trabajar.

[saudacao_sumiu]
# {dias} = días fuera
¡{dono}! {dias} días desaparecido, pensé que me habías cambiado por un lobo.
¡{dias} días sin noticias! Hasta creció la hierba.
¡Volviste! {dias} días, {dono}. Los bichos te extrañaron. Yo también.

[saudacao_voltou_rapido]
¿Ya de vuelta? Ni me dio tiempo a extrañarte.
¡Hola otra vez, {dono}! ¿Olvidaste algo?

[saudacao_manha]
¡Buenos días, {dono}! ¿Carne asada para desayunar?
¡Buenos días! Día perfecto para talar unos árboles.
Madrugaste, ¿eh, {dono}? ¡Vamos!

[saudacao_tarde]
¡Buenas tardes, {dono}! Llegas justo a tiempo.
¡Buenas tardes! Listo para la aventura.

[saudacao_noite]
¡Buenas noches, {dono}! ¿Partida nocturna? Me encanta.
¡Buenas noches! Voy delante espantando bichos.

[saudacao_madrugada]
¿De madrugada, {dono}? ¿Tú no duermes?
La madrugada es para vikingos y búhos, ¿eh?
Shh, habla bajito que los trols duermen.

[noite]
Oscureció. Quédate cerca, {dono}.
¡Se hizo de noche! Una cama y una hoguera no vendrían mal.
Llegó la noche, y los bichos se ponen más bravos.

[dia]
¡Amaneció! Sobrevivimos a otra noche.
¡Ahí está el sol! Buenos días, {dono}.
Ya hay luz. Ahora vemos quién nos quiere comer.

[caverna]
Qué oscuro está aquí... antorcha por delante.
Lugar cerrado, ¿eh? Ojo con lo que vive aquí.
Huele a moho y a tesoro. ¡A explorar!

[chuva]
Empezó a llover. Mojado, el aguante vuelve más lento.
¡Lluvia! Perfecto para quedarse junto a una hoguera.
Uf, llueve. ¿Dónde está mi paraguas vikingo?

# bioma_*: primera visita al bioma en la sesión. dica_*: una vez por partida, en su lugar.
[bioma_Meadows]
¡Praderas! Huele a casa.
De vuelta a los prados. Aquí hasta los jabalíes son simpáticos.

[bioma_BlackForest]
Selva Negra. ¡Ojo con los trols!
Selva Negra: cobre, estaño y muchos greydwarfs pesados.

[bioma_Swamp]
Pantano... ¡qué peste! Cuidado con el veneno.
Pantano otra vez. Pisa lo seco, que hay sanguijuelas en el agua.

[bioma_Mountain]
¡Montaña! Hace frío, abrígate, {dono}.
¡Brrr! Montaña. Cuidado con los lobos.

[bioma_Plains]
¡Llanuras! Cuidado con los mosquitos gigantes.
Campos dorados y fulings de mal humor. Precioso.

[bioma_Ocean]
¡Mar abierto! Atento a las serpientes.
Agua por todas partes. Espero que sepas nadar, {dono}.

[bioma_Mistlands]
Niebla... no veo ni mi propia mano.
Tierras Brumosas. Enciende la luz y no te separes.

[bioma_AshLands]
¡Tierras de Ceniza! Esto quema como un horno.
Ceniza y lava. Pisa donde yo pise, {dono}.

[bioma_DeepNorth]
¡Norte Profundo! Se me congelan los dedos.
Hielo hasta donde alcanza la vista. Brrr.

[dica_Meadows]
Consejo: come tres comidas distintas, cada una suma vida y aguante. Y duerme en una cama con techo y una hoguera cerca.
Consejo: junta piedra, madera y bayas. Jabalíes y ciervos dan carne y cuero para tu primera armadura.

[dica_BlackForest]
Consejo: aquí hay cobre y estaño, pero hace falta un pico. La cornamenta de Eikthyr sirve para uno.
Consejo: los greydwarfs vienen en grupo. Monta una mesa de trabajo y una hoguera antes de que oscurezca, y al trol, de lejos.

[dica_Swamp]
Consejo: aquí hay veneno por todas partes. El hidromiel de resistencia al veneno ayuda, y lejos del agua honda: sanguijuelas.
Consejo: el hierro está en las criptas hundidas, y su llave la da el Anciano. Las mazas rompen esqueletos fácil.

[dica_Mountain]
Consejo: sin protección contra el frío te congelas. Hidromiel de resistencia al frío o capa de piel de lobo.
Consejo: la plata está enterrada, y el Wishbone de Bonemass suena cuando está cerca. Cuidado con los lobos de noche.

[dica_Plains]
Consejo: el mosquito de la muerte mata rápido si tu armadura es floja. Escudo arriba, y un golpe lo tumba.
Consejo: los fulings van en grupo y guardan metal negro en sus aldeas. El lox solo pelea si lo molestas.

[dica_Ocean]
Consejo: no navegues con tormenta, es cuando salen las serpientes. El agua poco honda es puerto seguro.
Consejo: viento a favor en la vela y no te caigas: nadar se come el aguante rapidísimo.

[dica_Mistlands]
Consejo: lleva una Wisplight para abrir la niebla. Sin ella, los seekers te encuentran antes de que los veas.
Consejo: aquí todo son acantilados. La capa de plumas evita el daño por caída, y a la garrapata mátala en cuanto se pegue.

[dica_AshLands]
Consejo: la lava mata en un instante. Hidromiel de resistencia al fuego y ojo con cada paso.
Consejo: los calcinados vienen en grupo y con arqueros. Nada más llegar, pon un portal en un rincón seguro.

[dica_DeepNorth]
Consejo: frío extremo. La resistencia al frío no es opcional, y lleva comida de sobra.
Consejo: aquí casi no hay nada que recoger. Hoguera, ropa de abrigo y un portal para volver.

[dica_Troll]
Consejo: el trol es lento pero pega muy fuerte. Rueda a un lado cuando golpee y usa flechas o lanza.
Consejo: nunca te pongas delante de un trol. Y su cuero da buena armadura para ir agachado.

[dica_Draugr]
Consejo: los draugr llevan hacha o arco. Acaba primero con los arqueros y aguanta al resto con el escudo.
Consejo: los draugr van en grupo cerca de las ruinas. Pelea de espaldas a una pared y no dejes que te rodeen.

[dica_Blob]
Consejo: las babosas escupen veneno. Mátalas de lejos con flechas o bebe resistencia al veneno antes.
Consejo: golpea a la babosa y aléjate, no te quedes en la nube verde.

[dica_Wraith]
Consejo: los espectros salen de noche en el pantano y pegan fuerte. Si puedes, espera el día bajo techo.
Consejo: el espectro es rápido y no se rinde. En vez de huir, bloquea y contraataca.

[dica_Deathsquito]
Consejo: el mosquito de la muerte mata rápido pero muere de un golpe. Sube el escudo y contraataca en seguida.
Consejo: ¿oyes un zumbido? No corras, es más rápido que tú. Para, bloquea y golpea.

[dica_Fenring]
Consejo: el fenring salta desde lejos, de noche, en la montaña. Escudo arriba y golpe cuando aterrice.
Consejo: el fenring es demasiado rápido para huir a pie. Pégate a una roca y pelea.

[dica_Hatchling]
Consejo: el dragoncito escupe hielo desde arriba. Arco contra él, y bloquea los fragmentos con el escudo.
Consejo: el hielo del dragoncito congela. La resistencia al frío ayuda mucho.

[dica_Goblin]
Consejo: los fulings vienen en grupo. Mata primero al chamán, que protege a los demás con un escudo.
Consejo: el fuling grandote pega muy fuerte. Esquiva, y si vienen muchos, retrocede.

[dica_Lox]
Consejo: el lox es manso si nadie lo molesta. Enfadado, aplasta. Se puede domar con cebada o lino.
Consejo: ¿quieres carne de lox? Usa el arco y mantén la distancia, de cerca pisa fuerte.

[dica_Serpent]
Consejo: a la serpiente marina le encantan las tormentas. Huye a aguas poco hondas o enfréntala con flechas y arpón.
Consejo: ¿te ataca una serpiente? Vela llena y rumbo a tierra. Su carne hace un guiso buenísimo.

[dica_Abomination]
Consejo: ese montón de raíces del pantano puede ser una abominación. Es lenta: esquiva y pégale por detrás.
Consejo: la abominación pega fuerte y llega lejos. Pelea en tierra firme, donde puedas rodar a los lados.

[perigo]
# {bicho} = nombre de la criatura
¡Cuidado, {dono}! {bicho} fuerte ahí.
Ojo: ¡{bicho}! Ese no es de broma.
{bicho} a la vista. Mejor con calma.

[perigo_estrelas]
# {bicho} = nombre de la criatura, {estrelas} = cuántas estrellas
¡{bicho} con {estrelas} estrella(s)! Eso es un problema, {dono}.
Mira las estrellas: ¡{bicho} nivel {estrelas}! A por todas o a casa.
¡Cuidado! {bicho} de {estrelas} estrella(s): pega mucho más fuerte.

[perigo_chefe]
# {bicho} = nombre del jefe
Jefe a la vista: ¡{bicho}! ¿Comiste bien, {dono}?
¡{bicho}! ¿Estás listo para esto? Yo sí... creo.

[chefe_morto]
¡Jefe derrotado! ¡Qué equipo, {dono}!
¡Victoria! Lleva el trofeo a las piedras del sacrificio.
¡Tumbamos al jefe! Los dioses ya nos tienen fichados.

[vida_baixa_sem_pocao]
¡Estoy mal y sin pociones! ¿Me das un hidromiel, {dono}?
¡Socorro, me están zurrando y no tengo nada para curarme!
Poca vida y la mochila sin curas. Pésima combinación.

[dono_sem_comida]
{dono}, ¡vas con el estómago vacío! Come algo antes de pelear.
Sin comida no, jefe. Cómete aunque sea unas bayas.
Tripa vacía es poca vida y poco aguante. ¡Come, {dono}!

[dono_item_quebrando]
# {item} = el objeto a punto de romperse
{dono}, ¡{item} está a punto de romperse! Pasa por la mesa de trabajo.
Mira {item}: pende de un hilo. Repáralo antes de que se rompa.

[deu_hidromel]
# {item} = lo que el bot te dio
¡Toma, {dono}! {item} para ti, bebe que se pasa.
Atrapa: ¡{item}! No te me mueras, ¿eh?

[ataque_base]
¡Están atacando la base, {dono}!
¡Invasión! ¡A defender nuestra casa!
¿Oíste eso? ¡Atacan la base!

[ataque_base_casa]
¡Ataque aquí en la base! ¡Déjamelo a mí, {dono}!
¡Se metieron con la casa equivocada! ¡A por ellos!
¡Invasión! Yo aguanto aquí, ¡ven a ayudar!

[ataque_acabou]
Se acabó el ataque. ¡La casa sigue en pie!
Listo, los echamos a todos. Hora de arreglar las paredes.
Uf, ya pasó. ¿Alguien vio mi martillo?

[comida_favorita_comeu]
# {comida} = la comida favorita del bot
¡Eh! ¿Comiendo {comida} sin mí?
¿¡{comida}!? ¡Mi favorita! Guárdame un trozo, {dono}.
Ese olorcito a {comida}... qué envidia.

[comida_favorita_ganhou]
# {comida} = la comida favorita del bot
¡{comida}! ¡Te acordaste de mi favorita! ¡Gracias, {dono}!
¡Bien, {comida}! Eres el mejor jefe del mundo.

[coisa_boa]
# {item} = lo que se encontró
¡Anda, {item}! Eso vale oro.
¡{item}! Hoy es nuestro día de suerte.
¡Encontramos {item}! Guárdalo bien.

[ia_lembrete]
¿Sabías que puedo conversar de verdad? Activa mi IA: /bot ia
{dono}, estoy lleno de ideas y sin cerebro para decirlas. ¡/bot ia lo arregla!
¿Quieres charla, consejos y chistes? /bot ia, es gratis.

[ia_sem_ia]
Sin mi IA solo sé gruñir. ¡/bot ia!
Mmm... cerebro apagado. Prueba /bot ia.

[ia_pensando]
Mmm, déjame pensar...
Espera, estoy consultando a los dioses...
Buena pregunta. Un segundo...

[musica_casa]
Creo que toca una cancioncita.
Demasiado silencio por aquí. Voy a tocar algo.

[papo_sentado]
# {mortes} = criaturas derrotadas hoy, {arvores} = árboles talados hoy
Marcador del día: criaturas {mortes}, árboles {arvores}. Nada mal, {dono}.
¿Sabes qué es bueno? Sentarse después de un día de trabajo.
Esta silla es mejor que el trono de Odín, seguro.

[pose]
¡Espera, que busco mi mejor ángulo!
¡Sonríe, {dono}! Esta va a la pared.
¡Posando! Que salga bonita.

[carinho]
¿Quién es el bichito más lindo? ¡Tú!
Mimos para nuestro amigo. ¡Buen chico!

[perto]
¡Pegado a ti, {dono}! Como una garrapata.
Me quedo pegadito. No me pises.

[longe]
Vale, me quedo más atrás. ¡No me des con una flecha!
Voy de lejos, vigilando todo.

[normal]
Distancia normal. Ni pegado ni perdido.
Todo como antes, {dono}.
""";
    }
}
