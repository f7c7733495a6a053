// Starts the game and reads a player's commands from standard input, one a line.
Game.Boot();
string line;
while (!Game.HasQuit && (line = System.Console.ReadLine()) != null) Game.Run(line);
