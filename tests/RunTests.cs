public class RunTests : GameTest {}
