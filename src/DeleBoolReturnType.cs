/// <summary>
/// Any method that takes an int and returns a bool fits this.
/// </summary>
public delegate bool DeleBoolReturnType(int value);
