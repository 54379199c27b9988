/*
 * The user interface languages, with Default as the first, zero-valued member.
 */
namespace RenleNo.BLTypes
{
    public enum LanguageTypes
    {
        Default,
        English,
        French,
        Italian,
        German,
        Spanish,
        Polish,
        Portuguese
    }
}
