/*
 * Internal contract for applying a language configuration to a component's texts.
 */
namespace MaintenanceSoft
{
	internal interface IMultilingual
	{
		void InitLanguage(LanguageConfig lngConfig);
	}
}
