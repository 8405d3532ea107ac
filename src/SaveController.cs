/// <summary>
/// Offers static Save and Load calls whose bodies are empty, so calling either changes nothing.
/// </summary>
public static class SaveController {

	public static void Save() {
	}

	public static void Load() {
	}

}
