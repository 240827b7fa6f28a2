/*
 * Internal class with no members, holding neither state nor behaviour.
 */
namespace FarmManagement.FruitApp.ViewModels
{
    class QuestionaireEditViewModel
    {
    }
}
