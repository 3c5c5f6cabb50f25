// Shader/Block: blank placeholder shader for the engine stand-in (content ignored).
