/*
 * Empty model class that the view model creates and keeps.
 */
namespace IntegraInstaller
{
    class KlijentInstalacijaModel
    {
    }
}
