using System;

namespace FantasyNameGenerator.Models
{
    namespace Enums
    {
        public enum Category
        {
            Ancient,
            Fantasy,
            Other,
            Place,
            Real,
            Random,
            RemoveAds,
            Items
        }
    
        public enum Filter
        {
            SystemTags,
            CustomTags
        }

        public enum Gender
        {
            Male,
            Female
        }

        public enum InputType
        {
            Number,
            Decimal,
            Text
        }

        public enum MessageAction
        {
            Add,
            Delete
        }

        public enum PurchaseResult
        {
            Purchased,
            BillingUnavailable,
            UserCancelled,
            AppStoreUnavailable,
            PaymentNotAllowed,
            PaymentInvalid,
            ServiceUnavailable,
            GeneralError
        }

        public enum Setting
        {
            ManageTags,
            About,
            RateApp,
            RemoveAds,
            PrivacyPolicy,
            Contact,
            RestorePurchase,
            ThemeStore
        }

        public enum Theme
        {
            Background,
            Background_1,
            Background_2,
            Background_3,
            Background_4,
            Background_5,
            Background_6,
            Background_7,
            Background_8,
            Background_9,
            Background_10,
            Background_11,
            Background_12,
            Background_13,
            Background_14,
            Background_15,
            Background_16,
            Background_17,
            Background_18,
            Background_19,
            Background_20,
            Background_21,
            Background_22,
            Background_23
        }

        /// <summary>
        /// Members are grouped under the category comments, but later additions were appended at
        /// the end. Add new members only at the end, because stored rows hold the integer values.
        /// </summary>
        public enum Type
        {
            // Ancient
            Aztec,
            Biblical,
            Celtic,
            Egyptian,
            Gothic,
            Greek,
            Japan,
            Mayan,
            Persian,
            Roman,
            Viking,

            // Fantasy
            Alien,
            Angel,
            Bandit,
            Barbarian,
            Centaur,
            Demon,
            Dragon,
            Dwarf,
            Elf,
            Fairy,
            Giant,
            Goblin,
            Golem,
            Hobbit,
            Knight,
            Minotaur,
            Necromancer,
            Orc,
            Pirate,
            Siren,
            Valkyrie,
            Vampire,
            Witch,
            Zombie,

            Artifacts,
            Books,
            Colors,
            Drink,
            Food,
            HerbAndSpice,
            Instruments,
            Jewelry,
            Materials,
            Meteors,
            Potions,
            Religion,
            Runes,
            Spells,
            Trees,

            Bakery,
            Beach,
            Blacksmith,
            Bridge,
            Castle,
            Cave,
            Desert,
            Farm,
            Forest,
            Harbor,
            Island,
            Jungle,
            Kingdom,
            Lake,
            Library,
            MagicShop,
            MagicTower,
            Mountain,
            River,
            Road,
            Ruin,
            Tavern,
            Tower,
            Volcano,
            World,

            African,
            Arabic,
            Chinese,
            EnglishUk,
            French,
            German,
            Italian,
            Polish,
            Spanish,
            Random,

            Werewolf,
            City,

            Amazon,
            Cerberus,
            Cowboy,
            DarkElf,
            Ghost,
            Griffin,
            HalfElf,
            HalfOrc,
            Harpy,
            Banshee,
            Hydra,
            Mage,
            Monster,
            NinjaAndAssassin,
            Ogre,
            Robot,
            SeaCreature,
            Warrior,

            BattleAxe,
            BeltsHeavy,
            BootsHeavy,
            Bows,
            BracerHeavy,
            ChestHeavy,
            Cloak,
            Dagger,
            Gemstone,
            GloovesHeavy,
            HelmetHeavy,
            LegsHeavy,
            Mace,
            MagicBook,
            MagicWeapon,
            PauldronsHeavy,
            Shield,
            SpearAndHalberd,
            Staff,
            Sword,
            ThrowingWeapon,
            WarHammer,
            WarScythe,

            Army,
            Wine,
            
            BattleArena,
            Brewery,
            Casino,
            Civilization,
            Continent,
            Country,
            Dungeon,
            Galaxy,
            Headquarter,
            Mansion,
            MountainPass,
            Oasis,
            Star,
            Swamp,
            Temple,
            Town,
            Waterfall,

            Hindi,
            Irish,
            Turkish,
            EnglishUs,

            BeltsLight,
            BootsLight,
            BracersLight,
            GlovesLight,
            HelmetsLight,
            LegsLight,
            PauldronsLight,

            /// <summary>
            /// The Real variants are separate members from Egyptian, Greek and Japan, and only
            /// these are in Helper.CountryTypes.
            /// </summary>
            EgyptianReal,
            GreekReal,
            JapanReal
        }
    }
}
