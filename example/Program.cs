// The start: builds the scene, then runs the action lines of standard input.
new Scene().Run(System.Console.In);
