/* Stand-in: the placeholder shared object that the build embeds under every native
   library name the managed loaders extract and LoadLibrary() (002, 003, 005). Empty on purpose. */
