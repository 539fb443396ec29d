public static class ArrayExtensions {
  /// <summary>
  /// Sets every element of the array to value.
  /// </summary>
  public static void Fill<T>( this T[] array, T value ) {
    for( int i = 0; i < array.Length; i++ )
      array[i] = value;
  }
}
