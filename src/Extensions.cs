// The level scripts say "using Extensions;"; the extension methods themselves are global.
namespace Extensions {}
